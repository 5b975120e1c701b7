using System;
using System.Html;
using jQueryApi;

namespace ZendeNex
{
    public static class MyCss
    {
        static readonly System.Collections.Generic.HashSet<string> Added = new System.Collections.Generic.HashSet<string>();

        /// <summary>Adds css to the head in a style element, once per key.</summary>
        public static void AddStyleOnce(string key, string css)
        {
            if (Added.Add(key)) jQuery.FromHtml("<style/>").Text(css).AppendTo("head");
        }
    }

    public static class PrefixFree
    {
        /// <summary>As MyCss, with vendor prefixes added by the page's prefixfree when loaded.</summary>
        public static void AddStyleOnce(string key, string css)
        {
            var pf = JsBridge.GlobalObj("PrefixFree");
            MyCss.AddStyleOnce(key, pf == null ? css : JsBridge.Call<string>(pf, "prefixCSS", css, true));
        }
    }

    public static class CssTransition
    {
        public static void FadeOut(jQueryObject el, int ms, Action fn) { el.FadeOut(ms, fn); }
        public static void FadeIn(jQueryObject el, int ms, Action fn) { JsBridge.Call(el.Js, "fadeIn", ms, fn); }
        public static void Animate(jQueryObject el, Dictionary props, Dictionary options) { el.Animate(props, options); }
    }
}
