using System.Html;
using jQueryApi;

namespace ZendeNex
{
    /// <summary>jQuery UI tooltips from the elements' title attributes.</summary>
    public static class ToolTips
    {
        public static jQueryObject AddTo(jQueryObject el)
        {
            JsBridge.Call(el.Js, "tooltip");
            return el;
        }

        public static void ClearTips()
        {
            JsBridge.Call(jQuery.Select(":data(ui-tooltip)").Js, "tooltip", "close");
        }

        /// <summary>Takes the tooltip off el; without keepTitle the title goes too, so no
        /// browser tip replaces it.</summary>
        public static void RemoveTip(jQueryObject el, bool keepTitle)
        {
            if (el.Is(":data(ui-tooltip)")) JsBridge.Call(el.Js, "tooltip", "destroy");
            if (!keepTitle) JsBridge.Call(el.Js, "removeAttr", "title");
        }
    }
}
