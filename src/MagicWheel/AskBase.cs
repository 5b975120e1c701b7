/*
 * Shows a modal prompt over a page region: a translucent cover sized to the target element, or to
 * the body when no target is given, holding a box with the text and buttons. The constructor hands
 * the build to Snsb.Defer, and that deferred code calls Config, where subclasses add buttons, and
 * then Position. Ok and cancel each run their callback, if one is set, and then Close removes the
 * cover and the key handler.
 */
using System;
using System.Collections.Generic;
using ZendeNex;
using jQueryApi;
using jQueryApi.UI;
using jQueryApi.UI.Widgets;

namespace MagicWheel {
    public abstract class AskBase {
        const string Css = @"
.askDeleteCover {
    position: absolute;
    text-align: center;
    background: rgba(0, 0, 0, .75);
}
.askDeleteDiv {
    position: absolute;
    width: 200px;
    border-radius: 9px;
    background: #FFF;
    overflow: hidden;
}
.askDeleteDiv span {
    display: block;
    width: 80%;
    margin: 12px auto;
    text-align: center;
}
.askDeleteDiv button {
    margin: 12px;
    padding: 3px 10px;
}
.askDeleteDiv .cancel {
    float: left;
}
.askDeleteDiv .ok {
    clear: both;
    float: right;
}
";

        protected PositionObject Element;
        protected Action CancelFn;
        protected jQueryObject Cover;
        protected jQueryObject Near;
        protected Action OkFn;
        protected readonly jQueryObject MyBody;

        public AskBase(jQueryObject toCover, string text) {
            MyCss.AddStyleOnce(typeof(AskBase).FullName, Css);
            // The body is taken from the target's own document, so a target inside another frame
            // is covered within that document.
            MyBody = jQuery.FromElement(toCover != null ? toCover[0].OwnerDocument.Body : System.Html.Document.Body);
            toCover = toCover ?? MyBody;
            Action fn = () => {
                // Offset and outer size are read once, when the build runs; the cover is placed in
                // the body, so later moves of the target are not followed.
                var pos = toCover.GetOffset();
                Cover=jQuery.FromHtml("<div class='askDeleteCover AboveHider'/>")
                .CSS(new Dictionary(
                    "top", pos.Top,
                    "left", pos.Left,
                    "width", toCover.GetOuterWidth(),
                    "height", toCover.GetOuterHeight()
                )).AppendTo(MyBody);
                Element = (PositionObject)jQuery.FromHtml("<div class='askDeleteDiv'/>")
                    .Append(string.Format("<span>{0}</span>", text))
                    .AppendTo(Cover);
                // The handler is namespaced as askbase so Close unbinds only it; 27 (Escape)
                // cancels and 13 (Enter) confirms.
                MyBody.On("keydown.askbase", e => {
                    if (e.Which == 27) OnCancel(e);
                    if (e.Which == 13) OnOk(e);
                });
                // AskDelete.Position reads Near, which is set only after the base constructor
                // returns, so it relies on this code running later.
                Config();
                Position();
            };
            Snsb.Defer(fn);
        }
        protected virtual void Config() {}
        protected void OkBtn() {
            jQuery.FromHtml("<button class='ok'>ok</button>").AppendTo(Element).On("click", OnOk);
        }
        protected void CancelBtn() {
            jQuery.FromHtml("<button class='cancel'>cancel</button>").AppendTo(Element).On("click", OnCancel);
        }
        /// <summary>
        /// Centres the box on the cover and raises it by 20% of the cover's height.
        /// </summary>
        protected virtual void Position() {
            Element.Position(new PositionOptions(
                "my", "center",
                "at", "center-20%",
                "of", Cover,
                "collision", "fit"
            ));
        }
        protected virtual void OnOk(jQueryEvent e) {
            if(OkFn!=null) OkFn();
            Close(e);
        }
        protected virtual void OnCancel(jQueryEvent e) {
            if(CancelFn != null) CancelFn();
            Close(e);
        }
        protected virtual void Close(jQueryEvent e) {
            Cover.Remove();
            Snsb.CancelEvent(e);
            MyBody.Off(".askbase");
        }
    }

    public class AskOk: AskBase {
        public AskOk(string text, jQueryObject toCover, Action okFn) :
            base(toCover, text) {
            OkFn = okFn;
        }

        protected override void Config() {
            OkBtn();
        }
    }

    public class AskOkCancel : AskBase {
        public AskOkCancel(string text, jQueryObject toCover, Action okFn, Action cancelFn) :
            base(toCover, text) {
            OkFn = okFn;
            CancelFn = cancelFn;
        }

        protected override void Config() {
            OkBtn();
            CancelBtn();
        }
    }
    public class AskDelete: AskBase {
        /// <summary>
        /// The selector is the plain cover class, so once this style is added the tint applies to
        /// every later prompt's cover, AskOk included.
        /// </summary>
        const string Css = @"
.askDeleteCover {
    background: rgba(255,0,0,.14);
}
";

        public AskDelete(jQueryObject near, jQueryObject toCover, Action okFn) :
            base(toCover, "Delete for sure?") {
            MyCss.AddStyleOnce(typeof(AskDelete).FullName, Css);
            OkFn = okFn;
            Near = near;
        }
        protected override void Config() {
            OkBtn();
            CancelBtn();
        }
        /// <summary>
        /// Puts the box's right edge 40px to the right of Near's left edge and 24px higher, kept
        /// inside the cover.
        /// </summary>
        protected override void Position() {
            Element.Position(new PositionOptions(
                "my", "right center",
                "at", "left+40 center-24",
                "of", Near,
                "collision", "fit",
                "within", Cover
            ));
        }
    }
}
