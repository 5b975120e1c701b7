using System;
using System.Collections.Generic;
using System.Html;
using jQueryApi;

namespace ZendeNex
{
    public static class Emotions
    {
        public static object Desirable = ("joy peace love gratitude freedom happiness bliss calm serenity contentment " +
            "abundance confidence courage clarity compassion kindness harmony hope inspiration passion enthusiasm " +
            "excitement delight wonder awe appreciation acceptance balance beauty playfulness creativity ease " +
            "fulfillment forgiveness grace health energy vitality relief relaxation satisfaction security strength " +
            "success trust warmth wisdom adventure belonging connection empowerment optimism tranquility cheerfulness " +
            "generosity patience prosperity eagerness fun laughter self-love").Split(' ');

        /// <summary>Offers the words on the input (jQuery UI autocomplete). Enter, when no menu item
        /// is focused, calls options doneFn with the trimmed text instead of adding a newline;
        /// Escape calls onEscape; hintText is the placeholder.</summary>
        public static void AddToInput(jQueryObject input, object words, Dictionary<string, object> options)
        {
            var done = (Action<string>)options["doneFn"];
            var onEscape = (jQueryEventHandler)options["onEscape"];
            // Bound before the autocomplete so it runs before the menu takes the Enter.
            input.Attribute("placeholder", (string)options["hintText"]).Keydown(delegate(jQueryEvent e)
            {
                if (e.Which == 13 && JsBridge.Call<jQueryObject>(input.Js, "autocomplete", "widget").Find(".ui-state-active").Length == 0)
                {
                    e.PreventDefault();
                    done(input.GetValue().Trim());
                }
                else if (e.Which == 27)
                    onEscape(e);
            });
            JsBridge.Call(input.Js, "autocomplete", new Dictionary("source", words));
            input.Focus();
        }
    }
}
