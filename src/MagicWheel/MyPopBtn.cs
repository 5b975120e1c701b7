/*
 * Creates an absolutely positioned div holding a jQuery UI button and appends it to the given
 * host. It can also place the div with the jQuery UI position plugin and wire up a click handler.
 * MyPopBtnOptions is a plain script object whose fields are set from name/value pairs.
 */
using System;
using System.Runtime.CompilerServices;
using jQueryApi;
using jQueryApi.UI;
using jQueryApi.UI.Widgets;

namespace MagicWheel {
  public class MyPopBtn {
    public readonly jQueryObject Element;

    public readonly jQueryObject Button;

    public MyPopBtn(MyPopBtnOptions options) {
      Element = jQuery.FromHtml("<div class='myPopBtn' style='position: absolute'/>");
      Button = jQuery.FromHtml("<button/>").Plugin<ButtonObject>().Button().AppendTo(Element);
      Button.Html(options.face);
      Element.AppendTo(options.host);
      if (options.position != null) Element.Plugin<PositionObject>().Position(options.position);
      // The .mpbtn event namespace marks this handler apart from others on the button.
      if (options.click != null) Button.On("click.mpbtn", options.click);
    }
  }

  [ScriptName("Object"), Imported, IgnoreNamespace]
  public sealed class MyPopBtnOptions {
    public jQueryObject host;

    public string face;

    public PositionOptions position;

    public jQueryEventHandler click;

    /// <summary>
    /// Takes alternating names and values, for example ("host", el, "face", "Go").
    /// </summary>
    [AlternateSignature]
    public MyPopBtnOptions(params object[] options) {
      ScriptExtensions.SetFields(this, options);
    }
  }
}
