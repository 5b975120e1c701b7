/*
 * Runs the floating text editors for the wheel's slices, the "were" box and the center statement,
 * and keeps their text in the shared static Data. Each Input is bound to one slice index. An Edit
 * method opens a textarea, and a blur or key handler copies the trimmed value into Data, removes
 * the editor, raises InputChangeEv and asks the wheel to redraw. Only one editor is open at a
 * time, because _editing is static and every Edit method first removes the editor that is already
 * open. Pressing Enter or Tab moves from the were editor to the center editor, then to slice 0 and
 * on through the slices. Filling an empty slice shrinks the were box and adds a balloon that tries
 * OnYatta.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Html;
using System.Runtime.CompilerServices;
using jQueryApi;
using jQueryApi.UI;
using Jarvis;
using PnxCommon;
using ZendeNex;

namespace MagicWheel
{
    public class Input
    {
        #region CSS
        /// <summary>
        /// The constructor injects this through PrefixFree.AddStyleOnce, keyed by the class's full
        /// name, so creating one Input per slice adds the stylesheet only once.
        /// </summary>
        private const string Css = @"
textarea.Input {
    width: 100%;
    height: 100%;
    margin: 0;
    padding: 5px 8px;
    font-size: 16px;
    line-height: 23px;
    font-family: 'PT serif', Georgia,'Times New Roman';
}
#InputOuter {
    position: absolute;
    width: 286px;
    height: 167px;
    z-index: 10;
    box-shadow: 2px 3px 7px 3px rgba(34, 31, 31, 0.45);
}
#InputOuter:after {
    content: 'press enter to move on';
    display: block;
    position: absolute;
    margin: 0 0 0 50%;
    padding: 0;
    width: 180px;
    height: 15px;
    text-align: center;
    bottom: -18px;
    left: -90px;
    color: rgba(0,0,0,.54);
    background-color: rgba(255,255,255,.65);
    font-size: 13px;
    line-height: 12px;
    z-index: 900;
}
#InputOuter .HowTo {
    display: block;
    position: absolute;
    margin: 0 0 0 50%;
    padding: 4px 6px;
    width: 90%;
    height: auto;
    text-align: center;
    top: 102%;
    left: -45%;
    color: rgba(0,0,0,.54);
    background-color: rgba(248, 247, 231, 1);
    font-size: 14px;
    line-height: 1;
    font-style: italic;
    font-weight: bold;
    box-sizing: border-box;
    z-index: 901;
    -webkit-box-shadow: 2px 3px 7px 3px rgba(34, 31, 31, 0.45);
    -moz-box-shadow: 2px 3px 7px 3px rgba(34, 31, 31, 0.45);
    box-shadow: 2px 3px 7px 3px rgba(34, 31, 31, 0.45);
}
#Fireworks {
    position: absolute;
    top: 0;
    left: 135px;
    width: 128px;
    height: 128px;
}
#Fireworks2 {
    position: absolute;
    top: 0;
    left: 120px;
    width: 100px;
    height: 125px;
}
.WereBox {
    position: absolute;
    display: block;
    width: 120px;
    height: 120px;
    margin: 0;
    padding: 0;
    font-family: 'PT serif', Georgia, 'Times New Roman';
    font-size: 32px;
    line-height: 40px;
    font-weight: normal;
    border: 1px solid #CCC;
    -webkit-border-radius: 8px;
    -moz-border-radius: 8px;
    border-radius: 8px;
    box-sizing: border-box;
    z-index: 10;
}
.WereBoxInner {
    position: relative;
    display: table-cell;
    width: 100%;
    height: 100%;
    margin: 0;
    padding: 4%;
    vertical-align: middle;
    text-align: center;
    box-sizing: border-box;
}
";
        #endregion
        #region Locals
        /// <summary>
        /// Raised on the document by TriggerChanged after an edit, an erase or a DrawWere writes to
        /// Data.
        /// </summary>
        public const string InputChangeEv = "WheelInputChangeEv";
        public readonly List<jQueryObject> Divs = new List<jQueryObject>();
        private readonly int _seg;
        private readonly Wheel _wheel;
        public jQueryObject DivPiece;
        /// <summary>
        /// The degree given to DrawCursorByDeg when a slice editor opens, computed in Edit.
        /// </summary>
        private int _cursorDeg;
        /// <summary>
        /// Static, so all Input instances share the one open textarea. Every Edit method removes
        /// its parent div before building a new one, and every end or Escape path sets it back to
        /// null.
        /// </summary>
        private static jQueryObject _editing;
        /// <summary>
        /// Shared by all slices. The first constructor creates it with one entry per segment, and
        /// it stays until Clear sets it to null.
        /// </summary>
        public static FwData Data;
        private static jQueryObject _were;
        /// <summary>
        /// Measured from the were box on the first WereShrink and kept, so each shrink step is a
        /// fixed fraction of the box's starting size.
        /// </summary>
        private static OnScreen _wereMetrics;
        /// <summary>
        /// The page offset where DrawWere places the box. EndWereEdit sets it from the editor's
        /// offset, and DrawWere falls back to #FwOuter's offset when it is unset.
        /// </summary>
        private jQueryPosition _p;
        private bool _timesShowing;
        /// <summary>
        /// Recorded when Edit opens, so EndEdit knows whether this edit turned an empty slice into
        /// a filled one.
        /// </summary>
        private bool _wasEmpty;
        #endregion Locals
        #region Statics
        /// <summary>
        /// IsAllFilled reads only the static Data, so slice 0 stands in for the whole wheel.
        /// </summary>
        public static Input First { get { return Wheel.Instance.Slices[0]; } }
        public static jQueryObject WereEl { get { return _were; } }
        public static int FullSegs { get { int full = 0; foreach (string seg in Data.segs) { if (!string.IsNullOrEmpty(seg)) full++; } return full; } }
        public static int TotalWords
        {
            get
            {
                int wc = 0;
                foreach (string seg in Data.segs)
                {
                    if (!string.IsNullOrEmpty(seg))
                    {
                        // Words are counted by splitting on single spaces, so "a b  c" splits into
                        // "a", "b", "" and "c" and counts as 4.
                        wc += seg.Split(" ").Length;
                    }
                }
                return wc;
            }
        }
        public static int YattaWords { get { return string.IsNullOrEmpty(Data.yatta) ? 0 : Data.yatta.Split(" ").Length; } }

        /// <summary>
        /// Resets the shared state so the next constructor builds fresh Data, and removes any open
        /// editor along with its #InputOuter wrapper.
        /// </summary>
        public static void Clear()
        {
            Data = null;
            _were = null;
            _wereMetrics = null;
            if (_editing != null)
            {
                _editing.Closest("#InputOuter").Remove();
                _editing = null;
            }
        }
        #endregion

        /// <summary>
        /// Data is created only when it is null, so every slice of one wheel writes into the same
        /// segs list. keytypename is set again by each constructor.
        /// </summary>
        public Input(Wheel wheel, int seg, jQueryObject divPiece)
        {
            _wheel = wheel;
            _seg = seg;
            PrefixFree.AddStyleOnce(typeof(Input).FullName, Css);
            if (Data == null)
            {
                Data = new FwData().SetSegs(_wheel.Wp.Segs);
            }
            Data.keytypename = _wheel.Wp.GetType().FullName;
            DivPiece = divPiece;
        }

        /// <summary>
        /// With an empty segs list the loop never runs, so this returns true.
        /// </summary>
        public bool IsAllFilled { get { foreach (string t in Data.segs) { if (Snsb.IsEmpty(t)) return false; } return true; } }

        public bool IsAnyFilled { get {
            // Null Data or no segments counts as nothing filled.
            if (Data == null || Data.segs.Count == 0) return false;
            foreach (string seg in Data.segs) { if (!Snsb.IsEmpty(seg)) return true; }
            return false; } }

        public static void TriggerChanged() { jQuery.Document.Trigger(InputChangeEv); }

        #region Dealing with Empty Slices

        /// <summary> returns seg if it is empty, else the Seg# of the first empty one (or -1 if all full) </summary>
        public static int NextEmptySeg(int seg)
        {
            // Returns seg when that slice is empty, and otherwise scans from 0. With segs "a", "",
            // "b", "": seg 3 gives 3 and seg 0 gives 1.
            Debug.Assert(Data != null, "Timing off - Data is null");
            List<string> segs = Data.segs;
            if (string.IsNullOrEmpty(segs[seg])) return seg;
            int i = 0;
            foreach (string t in segs)
            {
                if (string.IsNullOrEmpty(t)) return i;
                i++;
            }
            return -1;
        }

        public static void EditNext()
        {
            // Deferred through Wheel.AfterWheel. Only a positive index opens an editor, so when
            // slice 0 is the first empty one nothing opens; -1 (all slices full) tries the
            // completion sequence.
            Wheel.AfterWheel(delegate
            {
                int next = NextEmptySeg(0);
                if (next > 0) Wheel.Instance.Slices[next].Edit();
                else if (next < 0) Yatta.OnYatta();
            });
        }
        #endregion

        public void UpdateDisplay(jQueryObject divPiece){ DivPiece = divPiece; }

        public static void EraseAll(Wheel wheel)
        {
            // Clears the cursor, the times, the dimming and every segment, redrawing each one. It
            // also clears the center and were text, removes the were box and drops its metrics, so
            // the next shrink measures a new box.
            Wheel.Instance.EraseCursor();
            ShowTimes.RemoveAll();
            Yatta.UnDim();
            for (int i = 0; i < Data.segs.Count; i++) { Data.segs[i] = ""; wheel.ReDrawSegAsync("", i); }
            Data.yatta = Data.were = "";
            if (_were != null) { _were.Remove(); _were = null; _wereMetrics = null; }
            TriggerChanged();
        }

        private void AddPrompts(jQueryObject el, int seg)
        {
            // seg + 2 maps -2 to "were", -1 to "yatta" and slices 0 to 3 to "first" through
            // "fourth". Any seg outside -2 to 3 falls off the list and gets no key.
            string key = (new List<string> { "were", "yatta", "first", "second", "third", "fourth" })[seg + 2] ?? "";
            // A missing prompt for the key falls back to the "second" prompt.
            string prompt = _wheel.Wp.Prompts[key] ?? _wheel.Wp.Prompts["second"];
            string ex = _wheel.Wp.Examples[key];
            if (!string.IsNullOrEmpty(prompt)) el.Attribute("placeholder", prompt);
            // The example is appended to the textarea's parent, the #InputOuter div, and the
            // .HowTo rule places it just below the box.
            if (!string.IsNullOrEmpty(ex)) jQuery.FromHtml("<div class='HowTo'/>").AppendTo(el.Parent()).Html("Example: " + ex);
        }

        #region Creating Segment Textareas

        public void Edit()
        {
            // Tooltips are cleared on a 20 ms deferral rather than at once.
            Snsb.Defer(ToolTips.ClearTips, 20);
            Yatta.UnYatta();
            if (_editing != null && _editing.Length > 0) _editing.Parent().Remove();
            int seg = _seg;
            // The number of degrees each segment spans; 4 segments give 90.
            double slices = 360d / _wheel.Wp.Segs;
            // The Rotated terms cancel to 90. With 4 segs, slices is 90 and slice 1 gives 90 - 45
            // - 90 = -45. With 7 segs, slices is 51.43 and the degree is truncated.
            _cursorDeg = (int)(seg * slices - slices / 2 - (int)(_wheel.Rotated - (_wheel.Rotated - 90)));
            string text = Data.segs[seg] ?? "";
            _wasEmpty = string.IsNullOrEmpty(text);
            // The editor is placed inside #FwOuter, so the top and left from SegCenter are
            // relative to the wheel area.
            jQueryObject outer = jQuery.FromHtml("<div id='InputOuter'><textarea class='Input'></textarea></div>").AppendTo("#FwOuter");
            _editing = jQuery.Select(".Input", outer).Value(text)
                .Keydown(OnSliceKey).Blur(EndEdit).AddClass("inputBlur");
            AddPrompts(_editing, _seg);
            // The box is centered over the following slice, wrapping at the end: with 4 segments,
            // editing slice 3 places it over slice 0, at 0.55 of the radius.
            int nextSeg = seg + 1 == _wheel.Wp.Segs ? 0 : seg + 1;
            List<int> c = SegCenter(outer, nextSeg, _wheel.Wp.Radius*.55);
            outer.CSS(new Dictionary("top", c[1], "left", c[0]));
            _wheel.DrawCursorByDeg(_cursorDeg);
            // Deferred 5 ms so the new element is in the page before it is scrolled into view and
            // focused. SelectRange(length, length) puts the caret after the existing text.
            Snsb.Defer(delegate
            {
                Dom.ScrollInViewAw(Await.AsyncAw, outer);
                _editing.Click().Focus();
                Text.SelectRange(_editing, text.Length, text.Length);
            }, 5);
        }

        private void EndEdit(jQueryEvent e)
        {
            // seg and wasEmpty are copied to locals because the deferred callbacks below run after
            // this editor is gone and another Edit may have changed _wasEmpty.
            Snsb.CancelEvent(e);
            int seg = _seg;
            bool wasEmpty = _wasEmpty;
            // Stored trimmed. An empty result is stored as an empty string, which empties the
            // slice.
            string text = _editing.GetValue().Trim();
            Data.segs[seg] = text;
            _editing.Parent().Remove();
            _editing = null;
            _wheel.EraseCursor();
            TriggerChanged();
            // Advances only when ended by a key and not from the last slice. Empty text reopens
            // the same slice, otherwise the next one opens: with 4 segments, Enter on slice 1
            // opens slice 2, and Enter on slice 3 opens nothing.
            if (seg < _wheel.Wp.Segs - 1 && e.Type == "keydown") { Snsb.Defer(delegate { int v = string.IsNullOrEmpty(text) ? seg : seg + 1; _wheel.Slices[v].Edit(); }); }
            // Redraws the slice after 200 ms. Once drawing finishes, a slice that went from empty
            // to filled shrinks the were box and adds a balloon, which calls OnYatta 50 ms later;
            // OnYatta returns early unless everything is filled.
            Snsb.Defer(delegate { _wheel.DrawTo(text, seg, delegate
            {
                if (wasEmpty && !string.IsNullOrEmpty(text)) { WereShrink(); _wheel.Balloons.AddOne(seg, delegate { Snsb.Defer(Yatta.OnYatta, 50); }); }
                if (_wheel.Wp.OnBlur != null) _wheel.Wp.OnBlur();
            }); }, 200);
        }
        #endregion

        #region Were
        /// <summary>
        /// The no-argument form runs EditWere(null), so it can be called without an event.
        /// </summary>
        [AlternateSignature]
        public void EditWere() { EditWere(null); }

        public void EditWere(jQueryEvent e)
        {
            ToolTips.ClearTips();
            Yatta.UnYatta();
            if (_editing != null && _editing.Length > 0) _editing.Parent().Remove();
            string text = Data.were ?? "";
            // Pinged only when the were text is empty, that is, when the user starts the wheel.
            if (string.IsNullOrEmpty(text)) My.Ping(My.KyStartFw);
            // Appended to the body rather than #FwOuter and placed against #FwOuter with collision
            // none, so the box may hang outside the wheel's left edge.
            PositionObject outer = (PositionObject)jQuery.FromHtml("<div id='InputOuter' class='InputWere'><textarea class='Input'></textarea></div>").AppendTo(Document.Body);
            _editing = jQuery.Select(".Input", outer).Value(text)
                .Keydown(OnWereKey).Blur(EndWereEdit).AddClass("inputBlur");
            AddPrompts(_editing, -2);
            outer.Position(new PositionOptions("my", "left top", "at", "left-52 top+8", "of", "#FwOuter", "collision", "none"));
            Snsb.Defer(delegate
            {
                Dom.ScrollInViewAw(Await.AsyncAw, _editing);
                Text.SelectRange(_editing, text.Length, text.Length);
                _editing.Focus();
            }, 5);
        }

        private void EndWereEdit(jQueryEvent e)
        {
            // The offset is read before the editor is removed, so DrawWere puts the box where the
            // editor sat. Empty text reopens the editor instead of drawing a box.
            _p = _editing.GetOffset();
            string text = _editing.GetValue().Trim();
            _editing.Parent().Remove();
            _editing = null;
            if (Snsb.IsEmpty(text)) EditWere();
            else DrawWere(text);
            Snsb.CancelEvent(e);
        }

        public void DrawWere(string were)
        {
            // _p is unset when DrawWere runs without an earlier EndWereEdit; the wheel's outer
            // offset is used then.
            if (_p == null) _p = Wheel.Instance.FwOuterEl.GetOffset();
            Data.were = were;
            TriggerChanged();
            // Any earlier box is removed, so at most one were box exists. Clicking the new box
            // reopens the editor.
            if (_were != null) _were.Remove();
            _were = jQuery.FromHtml("<div class='WereBox'><div class='WereBoxInner'></div></div>")
                .CSS(new Dictionary("top", _p.Top, "left", _p.Left))
                .AppendTo(Document.Body).Click(EditWere);
            _were.Find(".WereBoxInner").Text(Data.were);
            // FitPx sizes the box to its text. The inner div is then sized in em, so when
            // WereShrink animates font-size the inner div scales with it: 120 px at 32 px per em
            // gives 3.75em.
            _were.CSS(Text.FitPx(_were, 1.25));
            double pxPerEm = Text.PxPerEm(_were);
            _were.Find("div").CSS(new Dictionary("width", _were.GetWidth() / pxPerEm + "em", "height", _were.GetHeight() / pxPerEm + "em"));
        }
        #endregion

        #region Statement of Intent - Center Text
        public void EditCenter()
        {
            ToolTips.ClearTips();
            Yatta.UnYatta();
            if (_editing != null && _editing.Length > 0) _editing.Parent().Remove();
            string text = Data.yatta ?? "";
            PositionObject outer = (PositionObject)jQuery.FromHtml("<div id='InputOuter'><textarea class='Input'></textarea></div>").AppendTo("#FwOuter");
            _editing = jQuery.Select(".Input", outer).Value(text)
                .Keydown(OnCenterKey).Blur(EndCenterEdit).AddClass("inputBlur");
            AddPrompts(_editing, -1);
            // Only "of" is given to jQuery UI position, so the editor is centered on #FwOuter.
            outer.Position(new PositionOptions("of", "#FwOuter"));

            Snsb.Defer(delegate
            {
                Dom.ScrollInViewAw(Await.AsyncAw, _editing);
                Text.SelectRange(_editing, text.Length, text.Length);
                _editing.Focus();
            }, 5);
        }

        private void EndCenterEdit(jQueryEvent e)
        {
            // An empty statement is stored and drawn as-is. OnCenterKey is what reopens the editor
            // for empty text.
            Data.yatta = _editing.GetValue().Trim();
            TriggerChanged();
            _editing.Parent().Remove();
            _editing = null;
            _wheel.DrawCenter(Data.yatta);
            Snsb.CancelEvent(e);
        }
        #endregion

        #region Keys

        public List<int> SegCenter(jQueryObject elToPlace, int seg, double rad)
        {
            // y is negated to turn DegToXy's point into screen coordinates, where y grows
            // downward. Half the outer size, margins included, is subtracted so the element's
            // center lands on the point. The list from DegToXy is changed in place and returned.
            List<int> b = _wheel.DegToXy(_wheel.SegmentToDeg(seg), rad);
            b[0] = b[0] + (int)_wheel.Cx - elToPlace.GetOuterWidth(true) / 2; 
            b[1] = -b[1] + (int)_wheel.Cy - elToPlace.GetOuterHeight(true) / 2;
            return b;
        }

        private void OnWereKey(jQueryEvent e)
        {
            // Enter without Shift, or Tab, saves; Shift+Enter adds a new line. The center editor
            // opens only when the were text is non-empty, because EndWereEdit has already reopened
            // the were editor for empty text. Escape removes the editor without saving.
            if ((e.Which == 13 && !e.ShiftKey) || e.Which == 9) { EndWereEdit(e); if (!Snsb.IsEmpty(Data.were)) EditCenter(); }
            else if (e.Which == 27) { _editing.Parent().Remove(); _editing = null; Snsb.CancelEvent(e); }
        }

        private void OnCenterKey(jQueryEvent e)
        {
            // Empty center text reopens the center editor; otherwise editing moves to slice 0.
            if ((e.Which == 13 && !e.ShiftKey) || e.Which == 9) { EndCenterEdit(e); if (Snsb.IsEmpty(Data.yatta)) EditCenter(); else _wheel.Slices[0].Edit(); }
            else if (e.Which == 27) { _editing.Parent().Remove(); _editing = null; Snsb.CancelEvent(e); }
        }

        private void OnSliceKey(jQueryEvent e)
        {
            // Escape removes the editor without saving and erases the slice cursor.
            if ((e.Which == 13 && !e.ShiftKey) || e.Which == 9) { EndEdit(e); }
            else if (e.Which == 27) { _editing.Parent().Remove(); _editing = null; _wheel.EraseCursor(); Snsb.CancelEvent(e); }
        }
        #endregion

        /// <summary>
        /// Each call takes 1/(segs+2) of the starting size off the box and moves it by half that
        /// amount, so it shrinks toward its own center. With a 120 px box and 4 segments: incw is
        /// 20, width goes from 120 to 100, and the box moves 10 px right and down. The font follows
        /// the current width: 120/120*32 = 32, set as 31. The next call gives 100/120*32 = 26.67,
        /// truncated to 26 and set as 25.
        /// </summary>
        public void WereShrink()
        {
            if (_were == null) return;
            if (_wereMetrics == null) _wereMetrics = new OnScreen().GetMetricsFrom(_were);
            int incw = Number.ParseInt(_wereMetrics.width / (_wheel.Wp.Segs + 2));
            int inch = Number.ParseInt(_wereMetrics.height / (_wheel.Wp.Segs + 2));
            int decw = incw/2;
            int dech = inch/2;
            int ow = _were.GetWidth();
            int oh = _were.GetHeight();
            int nw = ow - incw;
            int nh = oh - inch;
            int fs = Number.ParseInt(ow  / _wereMetrics.width * _wereMetrics.fontSize);
            jQueryPosition offset = _were.GetOffset();
            _were.Animate(new Dictionary("top", offset.Top + dech, "left", offset.Left + decw,
                    "width", nw, "height", nh, "font-size", fs-1, "line-height", "1em"), new Dictionary("duration", 1200, "easing", "easeOutQuad"));
        }
    }
}
