/*
 * Wraps a jQuery UI modal dialog around a caller's HTML fragment and signals an Await once the
 * dialog closes. Aw combines the caller's buttons with optional Cancel and Ok buttons, lays the
 * caller's options over fixed defaults, appends the fragment to the body and opens it. The Cancel
 * and Ok buttons get their handlers from CloseCx, which closes the dialog and then runs a
 * callback. The close event destroys and removes the dialog, runs onClose, then calls Done.
 */
using jQueryApi;
using System;
using System.Collections.Generic;
using System.Html;
using System.Runtime.CompilerServices;
using jQueryApi.UI.Widgets;

namespace ZendeNex
{
    /// <summary>
    /// Imported as plain Object, so an instance is a bare script object whose fields Aw copies onto
    /// the dialog options with jQuery.Extend.
    /// </summary>
    [Imported]
    [ScriptName("Object")]
    [IgnoreNamespace]
    public class PnxDialogOptions
    {
        public PnxDialogOptions(params object[] options) { ScriptExtensions.SetFields(this, options); }
        public List<System.Collections.Dictionary> buttons;
        public Action cancelFn;
        public Action okFn;
        public string cancelFace, okFace;
        public bool cancelBtn, noOkBtn;
        public Action onClose;
        public bool warn;
    }

    public static class Dialog
    {
        /// <summary>
        /// Styles the warning icon that Aw prepends when warn is set.
        /// </summary>
        const string Css = @"
.pnxDialog span.pnxDialogWarn {
    display: inline-block;
    float: right;
    margin: 0 20px 5px 20px;
    width: 50px;
    height: 50px;
    color: transparent;
    background: url('sytenex/base/images/warn.svg');
    background-size: cover;
    line-height: 50px;
}
";

		/// <summary>
		/// Overload with no callback: the handler only closes the dialog.
		/// </summary>
		[AlternateSignature]
		public static jQueryEventHandler CloseCx() { return CloseCx(null); }

		/// jQ UI dialog wrapper.
		public static void Aw(
            Await awp, jQueryObject tmpHtml, PnxDialogOptions opt)
        {
            MyCss.AddStyleOnce(typeof(Dialog).FullName, Css);
            var buttons = new List<System.Collections.Dictionary>();
            if (opt.buttons != null)
            {
                foreach(var it in opt.buttons)
                    buttons.Add(it);
                // Removed from opt so the Extend below cannot overwrite the merged list with only
                // the caller's buttons.
                Type.DeleteField(opt, "buttons");
            }
            // Button order is caller buttons, then Cancel, then Ok.
            if (opt.cancelBtn)
                buttons.Add(new System.Collections.Dictionary(
                    "text", opt.cancelFace ?? "Cancel",
                    "click", CloseCx(opt.cancelFn)));
            if (!opt.noOkBtn)
                buttons.Add(new System.Collections.Dictionary(
                    "text", opt.okFace ?? "Ok",
                    "click", CloseCx(opt.okFn)));
            if (opt.warn)
                tmpHtml.Prepend("<span class='pnxDialogWarn'>&nbsp;</span>");
            var dlg = tmpHtml.Plugin<DialogObject>();
            var ops = new DialogOptions(
                        DialogOption.Title, "The Doctor",
                        DialogOption.Width, 363,
                        DialogOption.Modal, true,
                        DialogOption.DialogClass, "AboveHider pnxDialog",
                        DialogOption.Position, new System.Collections.Dictionary(
                                "my", "center", "at", "center center-200"),
                        DialogOption.Show, new System.Collections.Dictionary(
                                "effect", "explode", "duration", 400),
                        DialogOption.Hide, new System.Collections.Dictionary(
                                "effect", "explode", "duration", 400),
                        DialogOption.Buttons, buttons,
                        DialogEvents.Close, new Action(OnDialogClose));
            // Fields present on opt override defaults of the same name, for example title or
            // width.
            jQuery.Extend(ops, opt);
            dlg.AppendTo(Document.Body);
            dlg.Dialog(ops);

            // Runs on every close, whether from a button or the dialog's own controls, so cleanup
            // and Done happen once per close.
            void OnDialogClose()
            {
                dlg.Dialog(DialogMethod.Destroy);
                dlg.Remove();
                if (opt.onClose != null) opt.onClose();
                awp.Done();
            }
        }

        public static jQueryEventHandler CloseCx(Action fn)
        {
            return delegate (jQueryEvent e)
            {
                // jQuery UI calls a button handler with this set to the dialog element, so the
                // handler needs no captured reference; the close handler OnDialogClose then tears the dialog
                // down.
                jQuery.This.Plugin<DialogObject>().Dialog(DialogMethod.Close);
                // A null callback is skipped, so the handler only closes.
                if (fn != null) fn();
            };
        }
    }
}
