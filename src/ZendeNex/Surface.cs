using System;
using System.Html;
using jQueryApi;

namespace ZendeNex
{
    /// <summary>The page cover (#Hider) and the busy spinner. Elements with class AboveHider sit
    /// above the cover.</summary>
    public static class Surface
    {
        private const string Css = @"
#Hider { position: fixed; top: 0; left: 0; width: 100%; height: 100%; z-index: 1000; display: none; }
.AboveHider { z-index: 1001 !important; }
#Spinner { position: fixed; top: 50%; left: 50%; margin: -16px 0 0 -16px; z-index: 1002; }
";
        public static bool HiderShown;

        // AboveHider holds from the start, also before the cover is first shown.
        static Surface() { MyCss.AddStyleOnce(typeof(Surface).FullName, Css); }

        public static jQueryObject Hider(bool show)
        {
            return Hider(show, 0.25, "#000", null);
        }

        public static jQueryObject Hider(bool show, double opacity, string color, jQueryObject body)
        {
            var h = jQuery.Select("#Hider");
            if (h.Length == 0) h = jQuery.FromHtml("<div id='Hider'/>").AppendTo(body ?? jQuery.FromElement(Document.Body));
            HiderShown = show;
            if (!show) return h.Hide();
            // The cover swallows clicks until a caller drops the .swallowed handlers.
            return h.CSS(new Dictionary("background-color", color, "opacity", opacity))
                .Off(".swallowed").On("click.swallowed", Snsb.CancelEvent).Show();
        }

        public static void Spinner(bool on)
        {
            jQuery.Select("#Spinner").Remove();
            if (on) jQuery.FromHtml("<img id='Spinner' src='nsb/fw/images/spinner32.gif'/>").AppendTo(Document.Body);
        }
    }
}
