using System.Collections.Generic;
using System.Html;
using jQueryApi;
using NsbMath;
using ZendeNex;

namespace MagicWheel
{
    public class Snapshot
    {
        public static int FontSize = 32;
        public static int LineHeight = 45;
        private const string Css = @"
.sn1 {
    position: absolute;
    color: white;
    background: red;
    border: 1px dotted green;
}
";

        static Snapshot()
        {
            MyCss.AddStyleOnce(typeof(Snapshot).FullName, Css);
            jQuery.FromElement(Document.Body).Click(delegate (jQueryEvent e)
            {
                if (e.ShiftKey)
                {
                    Take();
                }
            });
        }

        public static void Take()
        {
            jQueryObject e;
            double start;

            e = jQuery.Select("div.piece");
            start = -45;
            e.Each(delegate (int i, Element domEl)
            {
                Wheel.Instance.WheelCtx.save();
                jQueryObject d = jQuery.Select("div.piebox", domEl);
                FontSize = Number.ParseInt(d.GetCSS("font-size"));
                LineHeight = FontSize;
                string color = d.GetCSS("color");
                var a = new ArcText2(Wheel.Instance.WheelCtx, (int)Wheel.Instance.Cx, (int)Wheel.Instance.Cy, FontSize, LineHeight, color);

                int rr;
                string txt;

                rr = Wheel.Instance.Wp.Radius - LineHeight;

                foreach (Element div in d.GetElements())
                {
                    txt = (string)jQuery.FromElement(div).GetDataValue("txt");
                    a.PrintLine(txt, start, start + 90, rr);
                    rr -= LineHeight;
                }
                start += 360d / Wheel.Instance.Wp.Segs;
                Wheel.Instance.WheelCtx.restore();
            });
            e.Remove();
        }
    }
}
