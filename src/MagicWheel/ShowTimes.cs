using System;
using System.Collections.Generic;
using System.Html;
using jQueryApi;
using ZendeNex;

namespace MagicWheel
{
    public class ShowTimes
    {
        private const string Css = @"
.DoTime {
    position: absolute;
    top: 193px;
    left: 313px;
    border: 1px solid black;
    border-radius: 9px;
    padding: 3px 10px;
    background: #fcfac9;
}
";
        /// <summary>
        /// Remove alone does not take an instance out of this list, and only RemoveAll clears it.
        /// </summary>
        private static List<ShowTimes> _all = new List<ShowTimes>();
        public jQueryObject Element;
        private int _start;
        private int _now;
        private int _interval;

        public void Add()
        {
            MyCss.AddStyleOnce(typeof(ShowTimes).FullName, Css);
            Element = jQuery.FromHtml("<div class='DoTime'/>").AppendTo(Wheel.Instance.FwOuterEl);
            _all.Add(this);
            _start = new Date().GetTime();
            _interval = Window.SetInterval(Tick, 1000);
            // The first tick runs at once, so "0 sec" shows before the interval first fires.
            Tick();
        }

        public void Remove()
        {
            Window.ClearInterval(_interval);
            Element.Remove();
        }

        public static void RemoveAll()
        {
            foreach (var w in _all)
            {
                w.Remove();
            }
            _all.Clear();
        }

        private void Tick()
        {
            _now = new Date().GetTime();
            // The time is counted in whole seconds. After 69000 ms the box shows "69 sec" and
            // turns green, since that is past 68.
            double d = (_now - _start) / 1000;
            string t = "" + Math.Floor(d) + " sec";

            Element.Html(t);
            if (d > 68) Element.CSS("background", "#77f077");
        }
    }
}
