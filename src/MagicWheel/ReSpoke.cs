/*
 * Adds a spoke-count dropdown to the wheel's outer element when the current wheel definition sets
 * MinSegs or MaxSegs, and reloads the wheel with the chosen count. The last widget built is kept
 * in a static field, so RemWidget removes whatever Widget last created.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using jQueryApi;
using ZendeNex;

namespace MagicWheel {
  public class ReSpoke {
    const string Css =
@"
#SegWidget {
    position: absolute;
    top: -32px;
    left: 539px;
    font-size: .9em;
    z-index: 1;
}
";

    private static jQueryObject _widget;

    public static void AddWidget() {
      var widget = Widget();
      if (widget.Length > 0) {
        PrefixFree.AddStyleOnce(typeof(ReSpoke).FullName, Css);
        widget.AppendTo(Wheel.Instance.FwOuterEl);
      }
    }

    public static void RemWidget() {
      if (_widget != null) {
        _widget.Remove();
        _widget = null;
      }
    }

    public static jQueryObject Widget() {
      // Starts as an empty jQuery set, so AddWidget appends nothing when no range is set.
      _widget = jQuery.Select(null);
      var wp = Wheel.Instance.Wp;
      if (wp.MinSegs > 0 || wp.MaxSegs > 0) {
        _widget = jQuery.FromHtml("<select id='SegWidget' title='change the number of item spokes in the wheel'/>").Change(ReWheel).Append("<option name='label' value='0'>spokes</option>");
        // Adds one option per count from MinSegs to MaxSegs inclusive; a range of 3 to 14 gives
        // twelve options.
        for (var i = wp.MinSegs; i <= wp.MaxSegs; i++) {
          jQuery.FromHtml("<option/>").AppendTo(_widget).Attribute("name", i.ToString()).Attribute("value", i.ToString()).Html(i.ToString());
        }
      }
      return _widget;
    }

    public static void ReWheel(jQueryEvent e) {
      // The spokes label option has the value 0.
      var spokes = Number.ParseInt(_widget.GetValue().Trim());
      SetSpokes(spokes);
    }

    public static void SetSpokes(int spokes) {
      // Counts of 2 or less are ignored, and that includes the 0 of the label option.
      if (spokes > 2) {
        Wheel.ReloadWheel(Input.Data, spokes);
      }
    }
  }
}
