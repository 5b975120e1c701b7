using System.Globalization;
using System.Html;
using jQueryApi;

namespace ZendeNex
{
    public static class Text
    {
        /// <summary>The font-size and line-height (px) that make el's text fit its box: shrinks
        /// from the current size, a pixel at a time, until nothing overflows (6px at least). The
        /// sizes tried stay set on el.</summary>
        public static Dictionary FitPx(jQueryObject el, double lineHeightRatio)
        {
            var e = el[0].Js;
            var fs = (int)PxPerEm(el);
            Dictionary css;
            do
            {
                css = new Dictionary("font-size", fs + "px", "line-height", (int)Math.Round(fs * lineHeightRatio) + "px");
                el.CSS(css);
            } while (--fs >= 6 && (JsBridge.Get<int>(e, "scrollHeight") > JsBridge.Get<int>(e, "clientHeight")
                || JsBridge.Get<int>(e, "scrollWidth") > JsBridge.Get<int>(e, "clientWidth")));
            return css;
        }

        public static double PxPerEm(jQueryObject el)
        {
            return double.Parse(el.GetCSS("font-size").Replace("px", ""), CultureInfo.InvariantCulture);
        }

        public static void SelectRange(jQueryObject el, int start, int end)
        {
            el.Focus();
            JsBridge.Call(el[0].Js, "setSelectionRange", start, end);
        }

        public static void SelectRange(this jQueryObject el, int start)
        {
            SelectRange(el, start, el.GetValue().Length);
        }
    }
}
