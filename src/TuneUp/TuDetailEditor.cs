/*
 * Shows a slide-down panel listing a widget's tune-up steps as an accordion, with controls to jump
 * to a done or skipped step, skip the current step, quit, and toggle the elapsed time. The static
 * instance makes construction a toggle: while a panel is open, a new construction closes it and
 * returns. The panel closes itself on the data's next or done event, and Close and Quit both clear
 * the instance.
 */
using System;
using System.Collections.Generic;
using jQueryApi;
using jQueryApi.UI;
using ZendeNex;
using System.Html;
using jQueryApi.UI.Widgets;

namespace TuneUp {
    public class TuDetailEditor {

        const string Css = @"
.tuWidgetEditor {
    padding: 20px 20px 5px 20px;
    box-sizing: border-box;
    margin-bottom: 20px;
}
.tuWidgetEditor .text {
    width: 100%;
    color: white;
    background: rgba(255,255,255,.15);
    padding: 3px 8px;
    box-sizing: border-box;
}
.tuWidgetEditor .stepNum:after {
    content: ')';
    padding-left: 2px;
    padding-right: 5px;
}
.tuWidgetEditor h3 .checkMark {
    float: right;
    width: 35px;
    margin-top: -8px;
    cursor: pointer;
    line-height: 0;
    border-radius: 35px;
}
.tuWidgetEditor h3 .checkMark.green:hover {
    box-shadow: inset 0 0 137px rgba(0, 243, 58, 0.77);
}
.tuWidgetEditor h3 .checkMark.red:hover {
    box-shadow: inset 0 0 137px rgba(243, 0, 58, 0.51);
}
.tuWidgetEditor .quitBtn {
    float: right;
}
.tuWidgetEditor .skipBtn {
    float: right;
}
.tuWidgetEditor .noTimesCk {
    display: inline-block;
    float: right;
    margin: 11px;
    margin-right: 78px;
}
.tuWidgetEditor .noTimesCk:after {
    content: 'show time';
    white-space: nowrap;
    padding-left: 20px;
}
.tuWidgetEditor .spacer {
    height: 35px;
}
";

        static TuDetailEditor _instance;
        readonly TuWidget _widget;

        public jQueryObject Element;

        /// <summary>
        /// Lets script callers call Close() with no argument; it forwards to Close(jQueryEvent),
        /// which ignores its argument.
        /// </summary>
        [AlternateSignature]
        public void Close() { Close(null); }

        public TuDetailEditor(TuWidget widget) {
            _widget = widget;
            if(_instance != null) {
                _instance.Close();
                return;
            }
            _instance = this;
            Element = jQuery.FromHtml("<div id='TuDetailEditor' class='tuWidgetEditor AboveHider'/>")
                .InsertAfter(jQuery.Select("#TuDetailsBtn", _widget.GoldText));
            PrefixFree.AddStyleOnce(typeof(TuDetailEditor).FullName, Css);
            // A step change or a finish closes the panel rather than updating it.
            jQuery.Document.On(TuData.NextEv + ".tue " + TuData.DoneEv + ".tue", Close);
            var current = _widget.Data.CurrentStep;
            var list = jQuery.FromHtml("<div id='StepList'/>").AppendTo(Element);
            int inc = 0;
            foreach(var step in _widget.Data.steps) {
                // The final step stays hidden until the session is done; because it is last,
                // hiding it keeps header indices equal to step indices, which the active panel set
                // below depends on.
                if(step.finalStep && !_widget.Data.done) continue;
                var item = jQuery.FromHtml("<h3/>").Html(
                    string.Format("<span class='stepNum'>{0}</span> <span class='stepName'>{1}</span>",
                    step.finalStep ? "♥" : (inc + 1).ToString(), step.name))
                        .AppendTo(list);
                jQuery.FromHtml("<div/>").Html(step.text).AppendTo(list);
                // Skipped is tested first because Next marks a skipped step as done too, so such a
                // step gets the red mark.
                if(step.isSkipped)
                    jQuery.FromHtml("<img class='checkMark red' title='go to this step'/>")
                    .Attribute("src", "nsb/fw/images/check-red.png")
                    .On("click.tue", GoCv(step))
                        .PrependTo(item);
                else if(step.isDone)
                    jQuery.FromHtml("<img class='checkMark green' title='go to this step'/>")
                    .Attribute("src", "nsb/fw/images/check-green.png")
                    .PrependTo(item)
                    .On("click.tue", GoCv(step));
                inc++;
            }
            jQuery.FromHtml(string.Format("<button class='quitBtn fadeBtn'>{0}</button>",
                _widget.Data.done ? "close session" : "quit session"))
                .Plugin<ButtonObject>().Button()
                .AppendTo(Element)
                .On("click.tue", e => Quit());
            var skip = jQuery.FromHtml("<button class='skipBtn fadeBtn' title='skip this step'>skip step</button>")
                .Plugin<ButtonObject>().Button()
                .AppendTo(Element)
                .On("click.tue", e => _widget.Data.Next());
            // Disabled on the final step, where Next would clear the stored session and reload the
            // page.
            if(current.finalStep) skip.Plugin<ButtonObject>().Button(ButtonMethod.Disable);

            var show = jQuery.FromHtml("<input type='checkbox' class='noTimesCk' title='show the elapsed time'>");
            show.AppendTo(Element)
                .On("mousedown.tue", e => {
                    // On mousedown the box still holds its old state, so a checked box sets
                    // noTimes to true just as it is about to become unchecked, which matches the
                    // checked = !noTimes rule.
                    _widget.Data.noTimes = show.Is(":checked");
                    _widget.ElapsedTime();
                    _widget.Data.Save();
                })
                .Property("checked", !_widget.Data.noTimes);

            jQuery.FromHtml("<div class='spacer'/>").AppendTo(Element);

            ((AccordionObject)list).Accordion();
            ((AccordionObject)list).Accordion(AccordionMethod.Option, AccordionOption.Active, _widget.Data.step);
            Dom.ScrollInViewAw(Await.AsyncAw, Element);
            Element.Hide().SlideDown(350);
            Dom.UnFocus();
        }

        /// <summary>
        /// Each mark gets its own handler that closes over its step; after the widget moves to that
        /// step, the click is handed to Snsb.CancelEvent.
        /// </summary>
        public jQueryEventHandler GoCv(TuStep item) {
            return e => {
                _widget.Go(item);
                Snsb.CancelEvent(e);
            };
        }

        /// <summary>
        /// Clearing _instance lets the next construction open a fresh editor; the next one binds
        /// its own step events.
        /// </summary>
        public void Close(jQueryEvent e) {
            _instance = null;
            // Removes the document's next and done handlers; button and mark handlers go away with
            // the removed Element.
            jQuery.Document.Off(".tue");
            Element.SlideUp(350, () => Element.Remove());
        }

        public void Quit() {
            _instance = null;
            // The whole widget slides away before the panel is removed and the widget's own Quit
            // runs.
            _widget.Outer.SlideUp(350, () => {
                Element.Remove();
                _widget.Quit();
            });
        }
    }
}
