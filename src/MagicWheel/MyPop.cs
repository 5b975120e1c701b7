/*
 * Shows one positioned panel, #MyPopEditor, next to the element that opened it, above a darkened
 * page hider. The panel holds a close link and a clone of the opener placed over the opener's own
 * screen position. The static Instance tracks the open panel; constructing while one is open only
 * closes that one and builds nothing. Opening takes AboveHider off the elements that had it, and
 * Close gives it back. Clicking the hider, the close link or the clone closes the panel.
 */
using System.Html;
using System.Runtime.CompilerServices;
using jQueryApi;
using ZendeNex;
using jQueryObject = jQueryApi.jQueryObject;

namespace MagicWheel
{
    // This owns only one pop-up at a time to avoid shifty dirty business.
    // It does not own the object that opened it, nor does it own the object that got cloned from an open with initiatingBtn
    // (They will remain after closing.)
    // It simply adds and removes #MyPop and owns its events.
    public class MyPop
    {
        private const string Css = @"
#MyPopEditor {
    position: absolute; 
    background-color: rgba(0, 0, 0, .75);
    border: 3px solid rgba(0, 0, 0, 1);
    box-sizing: border-box;
}
#MyPopEditor .closer {
    position: absolute;
    top: 0;
    right: 0;
    padding: 3px 5px;
    color: rgba(255,255,255,.55);
    font-family: arial;
    font-size: 14px;
    line-height: 1;
    text-decoration: none;
    z-index: 1;
}
#MyPopEditor .closer:active, #MyPopEditor .closer:visited {
    color: rgba(255,255,255,.55);
}
#MyPopEditor .myPopOpenerClone {
    position: absolute;
}
";
        public static MyPop Instance;
        /// <summary>
        /// H, L, T and W are the panel's height, left, top and width in pixels, fixed at
        /// construction.
        /// </summary>
        protected readonly int H;
        protected readonly int L;
        protected readonly jQueryObject MyBody;
        protected readonly int T;
        protected readonly int W;
        public jQueryObject Element;
        public readonly jQueryObject InitiatingBtn;

        /// <summary>
        /// Elements that had AboveHider when the panel opened; Close adds the class back to them.
        /// </summary>
        private readonly jQueryObject _aboveHiders;
        /// <summary>
        /// Replaced by options["left"] in the constructor whenever a panel is built.
        /// </summary>
        private readonly int _leftOffset = 8; // allow for special shadow out to the side

        [AlternateSignature]
        protected void Close() { Close(null); }

        /// <summary>
        /// options must supply "left", "width" and "height" as integers.
        /// </summary>
        public MyPop(jQueryObject initiatingBtn, Dictionary options)
        {
            PrefixFree.AddStyleOnce(typeof (MyPop).FullName, Css);

            if (Instance != null)
            {
                Instance.Close();
            }
            else
            {
                _leftOffset = (int)options["left"];
                W = (int)options["width"];
                H = (int)options["height"];

                MyBody = jQuery.FromObject(initiatingBtn[0].OwnerDocument.Body);
                Surface.Hider(true, 0.25, "#000", MyBody).Off(".swallowed").On("click.MyPop", Close);
                InitiatingBtn = initiatingBtn;
                Instance = this;

                Snsb.Defer(ToolTips.ClearTips);
                _aboveHiders = jQuery.Select(".AboveHider").RemoveClass("AboveHider");
                Element = jQuery.FromHtml("<div id='MyPopEditor' class='AboveHider'/>").AppendTo(MyBody);
                jQueryPosition pos = initiatingBtn.GetOffset();
                // The panel sits 8px above the opener and _leftOffset px to its left.
                T = pos.Top - 8;
                L = pos.Left - _leftOffset;
                Element.CSS(new Dictionary
                            {{"top", T}, {"left", L}, {"width", W}, {"height", H}});
                jQuery.FromHtml("<a href='javascript:;' class='closer' title='close'>✕</a>").AppendTo(Element)
                    .On("click.gce", Close);

                // The clone keeps data and events, and is offset by the difference in page
                // positions minus the panel border. Example: an opener at top 100 gives a panel
                // top of 92, so with a 3px border the clone's top is 100 - 92 - 3 = 5 and it lands
                // over the opener.
                jQueryPosition origPos = InitiatingBtn.GetOffset();
                jQueryPosition newPos = Element.GetOffset();
                jQueryObject clone = InitiatingBtn.Clone(true, true).AppendTo(Element)
                    .On("click.gce", Close).AddClass("myPopOpenerClone").CSS(new Dictionary
                                                                             {{"top", origPos.Top - newPos.Top - Number.ParseInt(Element.GetCSS("border-top-width"))},
                                                                              {"left", origPos.Left - newPos.Left - Number.ParseInt(Element.GetCSS("border-left-width"))}});
                // Tooltip handlers on .unPopTip elements inside the clone are unbound.
                jQuery.Select(".unPopTip", clone).Off(".tooltip");
            }
        }

        /// <summary>
        /// Closes through the static Instance, so it removes whichever panel is current. It then
        /// hides the hider, drops its MyPop handlers and restores AboveHider.
        /// </summary>
        protected void Close(jQueryEvent e)
        {
            if (Instance != null)
            {
                Instance.Element.Remove();
                Instance.InitiatingBtn.RemoveClass("AboveHider");
                Instance = null;
                Element = null;
            }

            Surface.Hider(false, 0.25, "#000", MyBody).Off(".MyPop");
            _aboveHiders.AddClass("AboveHider");
        }

        /// <summary>
        /// Cancels the event and removes focus.
        /// </summary>
        protected void DoNothing(jQueryEvent e)
        {
            Snsb.CancelEvent(e);
            Dom.UnFocus();
        }
    }
}
