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

        /// <summary>
        /// A Shift-click anywhere on the body takes a snapshot.
        /// </summary>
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

        /// <summary>
        /// Draws each piece's text onto the wheel canvas as arcs, then removes the pieces from the
        /// page.
        /// </summary>
        public static void Take()
        {
            jQueryObject pieces;
            double start;

            pieces = jQuery.Select("div.piece");
            // Each arc spans 90 degrees from start, and start moves by 360/Segs per piece. With 12
            // segments it goes -45, -15, 15 and so on.
            start = -45;
            pieces.Each(delegate (int i, Element domEl)
            {
                // save and restore keep canvas state changes from one piece out of the next.
                Wheel.Instance.WheelCtx.save();
                jQueryObject boxes = jQuery.Select("div.piebox", domEl);
                FontSize = Number.ParseInt(boxes.GetCSS("font-size"));
                // The line height equals the font size, replacing the default of 45.
                LineHeight = FontSize;
                string color = boxes.GetCSS("color");
                var arcText = new ArcText2(Wheel.Instance.WheelCtx, (int)Wheel.Instance.Cx, (int)Wheel.Instance.Cy, FontSize, LineHeight, color);

                int radius;
                string txt;

                // The first line sits one line height inside the rim, and each later line one more
                // step inward.
                radius = Wheel.Instance.Wp.Radius - LineHeight;

                foreach (Element div in boxes.GetElements())
                {
                    txt = (string)jQuery.FromElement(div).GetDataValue("txt");
                    arcText.PrintLine(txt, start, start + 90, radius);
                    radius -= LineHeight;
                }
                start += 360d / Wheel.Instance.Wp.Segs;
                Wheel.Instance.WheelCtx.restore();
            });
            pieces.Remove();
        }
    }
}
