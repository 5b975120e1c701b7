using System.Collections.Generic;
using NsbMath;

namespace MagicWheel
{
    /// <summary>
    /// The colours the wheel draws with. Each theme key is a swatch's class and the name of the
    /// method its click calls. The theme is static, so the AppStyle that every DrawWholeWheel makes
    /// keeps the one picked last.
    /// </summary>
    public class AppStyle
    {
        public const string CursorColorKey = "cursorColor";
        public const string DoneColorKey = "doneColor";

        // title and background are the swatch's; the rest are the wheel's colours: lines, text,
        // centre, the pie's gradient from the centre (in) to the rim (out), cursor and done slices.
        public static Dictionary<string, Dictionary> Themes = new Dictionary<string, Dictionary>
        {
            {"Sky", new Dictionary("title", "Sky", "background", "radial-gradient(#fff, #67a4c7)", "line", "#4a7fa3", "text", "#1d3b52", "center", "#fff", "in", "#fff", "out", "#9cc9e6", "cursor", "rgba(255, 215, 0, .6)", "done", "rgba(90, 200, 90, .6)")},
            {"Rose", new Dictionary("title", "Rose", "background", "radial-gradient(#fff, #d9708f)", "line", "#b05a78", "text", "#5a1f35", "center", "#fff6f9", "in", "#fff", "out", "#f2a9c0", "cursor", "rgba(255, 215, 0, .6)", "done", "rgba(90, 200, 90, .6)")},
            {"Meadow", new Dictionary("title", "Meadow", "background", "radial-gradient(#fff, #7fb24e)", "line", "#5d8a3c", "text", "#2f4a1c", "center", "#fbfff5", "in", "#fff", "out", "#b6dd8f", "cursor", "rgba(255, 140, 0, .55)", "done", "rgba(60, 140, 220, .55)")},
            {"Mono", new Dictionary("title", "Black and White", "background", "radial-gradient(#fff, #444)", "line", "#333", "text", "#000", "center", "#fff", "in", "#fff", "out", "#aaa", "cursor", "rgba(0, 0, 0, .25)", "done", "rgba(0, 0, 0, .45)")},
        };

        private static string _theme = "Sky";

        public string name, lineColor, textColor, CenterBack, cursorColor, doneColor;
        public int lineWidth = 2, innerCircleBorder = 3;
        public bool bAw;
        public object grd;

        public AppStyle(Ctx ctx, double cx, double cy, int radius)
        {
            var t = Themes[_theme];
            name = _theme;
            bAw = name == "Mono";
            lineColor = (string)t["line"];
            textColor = (string)t["text"];
            CenterBack = (string)t["center"];
            cursorColor = (string)t["cursor"];
            doneColor = (string)t["done"];
            var g = ctx.createRadialGradient(cx, cy, 0, cx, cy, radius);
            g.addColorStop(0, (string)t["in"]);
            g.addColorStop(1, (string)t["out"]);
            grd = g;
        }

        public void Sky() { Use("Sky"); }
        public void Rose() { Use("Rose"); }
        public void Meadow() { Use("Meadow"); }
        public void Mono() { Use("Mono"); }

        /// <summary>
        /// Redraws the wheel, its text kept, in the theme.
        /// </summary>
        private static void Use(string theme)
        {
            _theme = theme;
            Wheel.Instance.RedrawWheel(delegate { });
        }
    }
}
