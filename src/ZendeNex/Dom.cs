/*
 * Scrolls the page so an element is in view by animating the document's scrolling element, and
 * continues an Await chain when the scroll ends or none is needed. It also reads the window's
 * scroll offset, drops keyboard focus, and adds close buttons that cancel the link's click before
 * calling back.
 */
using System;
using System.Html;
using jQueryApi;

namespace ZendeNex
{
    public static class Dom
    {
        static jQueryObject Win
        {
            get { return jQuery.FromObject(Window.Self); }
        }

        public static int DocumentScrollTop() { return JsBridge.Call<int>(Win.Js, "scrollTop"); }

        /// <summary>Scrolls the least that brings el into the window (10px spare), then aw.Done().</summary>
        public static void ScrollInViewAw(Await aw, jQueryObject el)
        {
            int top = el.GetOffset().Top, bottom = top + el.GetOuterHeight(), st = DocumentScrollTop(), wh = Win.GetHeight();
            // Example: top 500, outer height 100, scrollTop 0, window height 400 gives bottom 600
            // > 400, so it scrolls to min(490, 210) = 210, leaving 10px under the bottom; the min
            // keeps the top in view when el is taller than the window.
            if (top < st) ScrollToPosAw(aw, top - 10);
            else if (bottom > st + wh) ScrollToPosAw(aw, Math.Min(top - 10, bottom + 10 - wh));
            else aw.Done();
        }

        public static void ScrollToPosAw(Await aw, int pos)
        {
            jQuery.FromElement(JsBridge.Get<Element>(Document.Instance.Js, "scrollingElement"))
                .Animate(new Dictionary("scrollTop", pos), new Dictionary("duration", 300, "complete", (Action)aw.Done));
        }

        public static void UnFocus() { Script.Literal("document.activeElement && document.activeElement.blur()"); }
    }

    public static class Closer
    {
        /// <summary>A close button (✕) in el's top right corner; a click on it calls fn.</summary>
        public static void Btn(jQueryObject el, Action fn)
        {
            MyCss.AddStyleOnce(typeof(Closer).FullName, ".closer { position: absolute; top: 0; right: 0; padding: 2px 6px; color: #666; cursor: pointer; text-decoration: none; z-index: 1002; }");
            jQuery.FromHtml("<a class='closer' href='#'>&#x2715;</a>").AppendTo(el).Click(delegate(jQueryEvent e)
            {
                e.CancelEvent();
                fn();
            });
        }
    }
}
