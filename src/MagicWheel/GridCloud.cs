/*
 * Builds a floating word cloud on the page. The user types a word or phrase into a pop-up
 * textarea, and each entry is added to CloudItems, saved to session storage and shown as an
 * absolutely positioned element that drifts between random positions and font sizes in an endless
 * loop. The container height grows with the total character count of the items, and the border
 * setting changes both the base height and the vertical range items may use. The most recently
 * built instance is kept statically so TheGrid and PopEdit can reach it. Building a new cloud
 * first calls Die, which removes any earlier cloud and stops the shared count-bubble timer.
 */
using System;
using System.Collections.Generic;
using System.Html;
using System.Runtime.CompilerServices;
using jQueryApi;
using ZendeNex;
using TuneUp;

namespace MagicWheel
{
    /// <summary>
    /// The page's cloud widget. Its items live in CloudItems and are mirrored to session storage
    /// under GridCloudKey. The border choice is kept in local storage under CloudBorderKey.
    /// </summary>
    public class GridCloud : TuBase
    {
        /// <summary>
        /// Stylesheet injected once per type name by PrefixFree.AddStyleOnce. The #GridCloud rules
        /// set the 80px default height and the borderCloud variant, and #GridCloudAsker:after draws
        /// the "press enter when done" hint under the input.
        /// </summary>
        private const string Css = @"
#wsite-content { /* weebly */
    position: relative !important;
}
#GridCloud {
    position: relative;
    top: 0px;
    width: 100%;
    height: 80px;
    margin: 12px 0;
    box-sizing: border-box;
    background-color: rgba(255, 255, 255, 0.85);
    background: radial-gradient(ellipse at center, rgba(254,255,255,1) 0%,rgba(221,241,249,0.12) 65%,rgba(61,167,251,0) 74%,rgba(25,151,251,0) 76%,rgba(255,0,0,0) 100%); /* W3C */
    overflow: visible !important;
}
#GridCloud.borderCloud {
    border: 3px solid white;
    padding-bottom: 34px;
    border-radius: 20px;
    box-shadow:inset 1px -2px 71px #ffffff;
}
#GridCloudAsker {
    position: absolute;
    top: 30px;
    width: 380px;
    height: 1.5em;
    margin-left: 5px;
    box-sizing: border-box;
    overflow: visible;
    z-index: 2;
}
.GridCloudPrompt, #wsite-content p.GridCloudPrompt {
    position: absolute;
    top: 50%;
    left: 320px;
    margin: 0;
    margin-top: -11px;
    text-align: center;
    font-family: arial;
    font-size: 2em;
    font-weight: bold;
    color: rgba(0,0,0,.25) !important;
    cursor: pointer;
    z-index: 99;
}
#GridCloudBtns {
    position: absolute;
    top: 6px;
    left: 6px;
}
.gridCloudBtn {
    color: #FFF;
    border: none;
    opacity: 0.8;
    border-radius: 5px;
    font-size: .8em;
    padding: 2px 7px;
    margin: 0 2px;
    background-color: #67A4C7;
    z-index: 1;
}
#GridCloudInput {
    position: absolute;
    width: 100%;
    height: 100%;
    box-sizing: border-box;
    margin: 0;
    padding: 2px 6px;
    font-size: 1em;
    line-height: 1;
    color: black;
    background-color: white;
    font-family: 'PT serif', serif;
}
#GridCloudAsker:after {
    content: 'press enter when done';
    display: block;
    position: absolute;
    margin: 0 0 0 50%;
    padding: 0;
    width: 60%;
    height: 15px;
    text-align: center;
    bottom: -16px;
    left: -30%;
    color: rgba(0,0,0,.54);
    background-color: rgba(255,255,255,.65);
    font-size: 13px;
    line-height: 12px;
    z-index: 900;
}
.GridCloudItem {
    position: absolute;
    display: inline-block;
    white-space: nowrap;
    text-align: center;
    font-family: 'PT serif', serif;
    color: rgba(0,0,0,.49);
    line-height: 1;
    -webkit-stroke-width: 5.3px;
    -webkit-stroke-color: #FFFFFF;
    -webkit-fill-color: #FFFFFF;
    text-shadow: 1px 0px 20px rgba(44, 237, 22, 0.9);
    -webkit-transition: width 0.3s; /*Safari & Chrome*/
    transition: width 0.3s;
    -moz-transition: width 0.3s; /* Firefox 4 */
    -o-transition: width 0.3s; /* Opera */
}
#GridCloudEraseBtn {
    left: 5px;
}
#GridCloudPlusBtn {
    left: 83px;
}
#CloudItemBubble {
    position: absolute;
    display: inline-block;
    top: -24px;
    right: 1px;
    width: 30px;
    height: 30px;
    border: 3px solid white;
    border-radius: 30px;
    color: white;
    background-color: rgb(255, 133, 0);
    text-align: center;
    line-height: 1.1;
    font-size: 1.35em;
    font-family: 'PT serif', serif;
    font-weight: bold;
}
.ui-autocomplete.ui-menu .ui-menu-item {
    padding: 0 1em 0 .4em;
    line-height: 1;
    font-family: 'PT serif', serif;
}
";
        /// <summary>
        /// _aboveTop, _baseHeight and _extraHeight are always overwritten by the constructor's
        /// ToggleBorder call, so these starting values only hold until then.
        /// </summary>
        private int _aboveTop = 76;
        private int _baseHeight = 100;

        /// <summary>
        /// Session storage key for the current SavedGrid: TempSave writes it, DoOnErase removes it
        /// and RestoreItems reads it back.
        /// </summary>
        private const string GridCloudKey = "BelriniaGridCloud2";
        /// <summary>
        /// Bound passed to RandomOf when CalcPosition picks a font size, which it then raises by
        /// 10.
        /// </summary>
        public const int MaxFontSize = 28;
        /// <summary>
        /// Local storage key for the border flag as a boolean; when nothing is stored, the
        /// constructor turns the border on.
        /// </summary>
        private const string CloudBorderKey = "BelriniaGridCloudBorder";
        /// <summary>
        /// Extra vertical pixels CalcPosition adds to the container height when picking a random
        /// top: 100 without the border and 0 with it, which lets items drift outside an unbordered
        /// box.
        /// </summary>
        private int _extraHeight = 100;

        /// <summary>
        /// Last constructed cloud; TheGrid and PopEdit go through it.
        /// </summary>
        private static GridCloud _instance;
        /// <summary>
        /// Static so that a newer cloud's Die clears the bubble timer started by an older one.
        /// </summary>
        private static int _bblInterval;
        /// <summary>
        /// The list object is only cleared and refilled, never replaced, so a SavedGrid returned by
        /// TheGrid holds this same list and sees later changes.
        /// </summary>
        public readonly List<string> CloudItems = new List<string>();
        /// <summary>
        /// Body of the document holding the wheel anchor; lookups for the cloud and the asker are
        /// scoped to it.
        /// </summary>
        private readonly jQueryObject _myBody;

        public string Name;
        private jQueryObject _asker;
        /// <summary>
        /// _f, _l and _t hold the font size, left and top from the latest CalcPosition call, and
        /// Animate reads them right after each call.
        /// </summary>
        private int _f;
        private jQueryObject _input;
        private int _l;
        /// <summary>
        /// Set once an entry is finished so that a deferred Cancel does nothing.
        /// </summary>
        private bool _noblur;
        private int _t;

        /// <summary>
        /// Die runs before Element exists, so it removes any #GridCloud already on the page and
        /// stops a running bubble timer before the new element is built.
        /// </summary>
        public GridCloud()
        {
            _instance = this;
            PrefixFree.AddStyleOnce(typeof(GridCloud).FullName, Css);

            Die();

            // The cloud goes into #GridCloudNode when that exists. Otherwise it is inserted before
            // #TuWidget, or before the wheel's document anchor when the widget is absent.
            jQueryObject anchor = jQuery.Select("#TuWidget");
            if (anchor.Length <= 0)
                anchor = Wheel.DocumentAnchor;

            Element = jQuery.FromHtml("<div id='GridCloud'/>").On("click.gridcloud", Ask);

            jQueryObject dock = jQuery.Select("#GridCloudNode");
            if (dock.Length > 0)
                Element.AppendTo(dock);
            else
                Element.InsertBefore(anchor);

            // The flag is passed as a boolean, so ToggleBorder sets the state directly instead of
            // toggling it, and it skips Refresh.
            ToggleBorder((bool?) Storage.GetLocal(CloudBorderKey) ?? true);

            _myBody = Wheel.DocumentAnchor.Closest("body");

            jQueryObject buttons = jQuery.FromHtml("<div id='GridCloudBtns'/>").AppendTo(Element);
            // The "my visions" button opens a GridEditor. The + button gets no click handler here,
            // so its click reaches the cloud's own handler, which opens the asker.
            ToolTips.AddTo(jQuery.FromHtml("<button id='GridCloudEraseBtn' class='gridCloudBtn unPopTip' title='manage my vision grids'>my visions</button>").AppendTo(buttons)
                .On("click.gridcloud", DoOnMyGrid));

            ToolTips.AddTo(jQuery.FromHtml("<button id='GridCloudPlusBtn' class='gridCloudBtn' title='add one'>+</button>").AppendTo(buttons));

            // Stays hidden until RestoreItems slides it open.
            Element.Hide();

            RestoreItems();
        }
        /// <summary>
        /// Event-free form of DoOnErase, used by PopEditInstance.
        /// </summary>
        [AlternateSignature]
        public void DoOnErase() { DoOnErase(null); }

        protected override int SlideOpenSpeed
        {
            get { return 300; }
        }
        /// <summary>
        /// Gets and sets the current grid
        /// </summary>
        public static SavedGrid TheGrid
        {
            // Returns null when there is no instance or the cloud is empty. Otherwise the returned
            // grid wraps the live CloudItems list, not a copy.
            get
            {
                if (_instance == null || _instance.CloudItems == null || _instance.CloudItems.Count == 0)
                    return null;

                return new SavedGrid {name = _instance.Name, items = _instance.CloudItems};
            }
            // Null values are ignored, as are assignments made before any cloud exists.
            set
            {
                if (value == null || _instance == null)
                    return;

                _instance.LoadGrid(value);
            }
        }

        /// <summary>
        /// InstallItems copies the items and saves them; Refresh then resizes and redraws, since
        /// InstallItems draws nothing itself.
        /// </summary>
        public void LoadGrid(SavedGrid grid)
        {
            Name = grid.name;
            InstallItems(grid.items);
            Refresh();
        }

        /// <summary>
        /// Any prompt is removed first so repeated calls never stack prompts; a new one is added
        /// only when the cloud is empty.
        /// </summary>
        private void ClickMsg()
        {
            jQuery.Select(".GridCloudPrompt", Element).Remove();
            if (CloudItems.Count == 0)
                jQuery.FromHtml("<p class='GridCloudPrompt'/>").Html("click to fill in your vision cloud").AppendTo(Element);
        }

        /// <summary>
        /// Copes with Element, _asker or _input already being null. Afterwards the instance has no
        /// element and the shared bubble timer is stopped.
        /// </summary>
        public void Die()
        {
            jQuery.Select("#GridCloud", _myBody).Remove();
            Window.ClearInterval(_bblInterval);

            if (Element != null)
                Element.Remove();

            if (_asker != null)
            {
                if (_input != null)
                    _input.Remove();
                _asker.Remove();
            }
            _asker = _input = Element = null;
        }
        /// <summary>
        /// Passing the boolean as object makes ToggleBorder(object) treat it as a setting rather
        /// than a click.
        /// </summary>
        [AlternateSignature]
        public void ToggleBorder(bool on) { ToggleBorder((object)on); }

        /// <summary>
        /// Event-free form, called by DoneAsking to reopen the asker after each entry.
        /// </summary>
        [AlternateSignature]
        private void Ask() { Ask(null); }

        public void DoOnMyGrid(jQueryEvent e)
        {
            new GridEditor(this, jQuery.FromElement(e.Target));
            Snsb.CancelEvent(e);
            Dom.UnFocus();
        }

        /// <summary>
        /// Clears the drawn items, the session copy, the list and the name, then restores the
        /// prompt. The height drops to _baseHeight because the character count is now zero.
        /// </summary>
        public void DoOnErase(jQueryEvent e)
        {
            jQuery.Select(".GridCloudItem, .GridCloudPrompt", Element).Remove();
            Storage.RemoveSession(GridCloudKey);
            CloudItems.Clear();
            Name = null;
            ClickMsg();
            Snsb.CancelEvent(e);
            AdjustContainerHeight(CloudItems);
        }

        /// <summary>
        /// After 500 ms, reloads any grid stored in the session (InstallItems saves it back) and
        /// then slides the cloud open whether or not anything was stored.
        /// </summary>
        private void RestoreItems()
        {
            Snsb.Defer(delegate
                       {
                           var items = (SavedGrid) Storage.GetSession(GridCloudKey, true);
                           if (items != null)
                           {
                               Name = items.name;
                               InstallItems(items.items);
                           }
                           SlideOpen();
                       }, 500);
        }

        public void ToggleBorder(object e)
        {
            // A boolean arrives here through the event parameter. true means "border on", so
            // removeBorder is its negation. A click instead toggles from the current class.
            bool isClick = Type.GetScriptType(e) != "boolean";
            bool removeBorder = isClick ? Element.Is(".borderCloud") : !(bool) e;
            // Without the border, the box starts at 80px and item tops may range from 76px above
            // it to 100px below it. With the border, it starts at 150px and items stay inside. The
            // choice is stored so the next construction restores it.
            if (removeBorder)
            {
                Element.RemoveClass("borderCloud");
                _baseHeight = 80;
                _extraHeight = 100;
                _aboveTop = 76;
                Storage.SetLocal(CloudBorderKey, false);
            }
            else
            {
                Element.AddClass("borderCloud");
                _baseHeight = 150;
                _extraHeight = 0;
                _aboveTop = 0;
                Storage.SetLocal(CloudBorderKey, true);
            }

            // Only a click redraws; the constructor's call comes before any items are shown.
            if (isClick)
                Refresh();
        }

        /// <summary>
        /// The items are first copied into a new list with jQuery.Extend, so passing CloudItems
        /// itself, as a grid from TheGrid does, does not lose the items when CloudItems is cleared.
        /// Nothing is drawn here.
        /// </summary>
        public void InstallItems(List<string> items)
        {
            items = (List<string>)jQuery.Extend(new List<string>(), items);

            CloudItems.Clear();
            jQuery.Select(".GridCloudItem", Element).Remove();
            foreach (string item in items)
            {
                CloudItems.Add(item);
            }
            TempSave();
        }

        private void Reshow()
        {
            jQuery.Select(".GridCloudItem", Element).Remove();
            ClickMsg();
            foreach (string item in CloudItems)
            {
                ShowItem(item);
            }
        }

        /// <summary>
        /// The height is set before Reshow so that each item's random position is computed inside
        /// the final box.
        /// </summary>
        public void Refresh()
        {
            AdjustContainerHeight(CloudItems);
            Reshow();
            TempSave();
        }

        /// <summary>
        /// Returns after Die, and while an asker is already open, so repeated clicks never open a
        /// second textarea.
        /// </summary>
        private void Ask(jQueryEvent e)
        {
            if (Element == null)
                return;

            if (jQuery.Select("#GridCloudAsker", _myBody).Length > 0)
                return;

            jQuery.Select(".GridCloudPrompt", Element).Remove();
            _noblur = false;
            _asker = jQuery.FromHtml("<div id='GridCloudAsker'/>").AppendTo(Element);
            _input = jQuery.FromHtml("<textarea id='GridCloudInput'/>").AppendTo(_asker);
            // Emotions.AddToInput wires up the textarea: doneFn receives the entered text and
            // onEscape goes to Cancel.
            Emotions.AddToInput(_input, Emotions.Desirable, new Dictionary<string, object>{{"doneFn", (Action<string>)DoneAsking}, {"onEscape", (jQueryEventHandler)Cancel}, {"hintText", "emotion, word, or phrase representing your vision"}});
            // The autocomplete menu gets AboveHider while asking; DoneAsking removes it again.
            jQuery.Select(".ui-autocomplete").AddClass("AboveHider");
            ToolTips.ClearTips();
        }

        /// <summary>
        /// _noblur is set before the fade so a pending Cancel does nothing. After the fade, a
        /// non-empty entry is added, the box is resized, the item is shown and the grid is saved.
        /// Ask then opens a fresh input so entries can be typed one after another.
        /// </summary>
        private void DoneAsking(string text)
        {
            jQuery.Select("#GridCloudAsker", _myBody).Remove();
            _noblur = true;
            _asker.FadeOut(250, delegate
                                {
                                    // Null becomes empty, so blank or whitespace-only entries add
                                    // nothing but still reopen the asker.
                                    text = (text ?? "").Trim();
                                    _input.Remove();
                                    _asker.Remove();
                                    _asker = _input = null;
                                    if (!string.IsNullOrEmpty(text))
                                    {
                                        jQuery.Select(".GridCloudPrompt", Element).Remove();
                                        CloudItems.Add(text);
                                        AdjustContainerHeight(CloudItems);
                                        ShowItem(text);
                                        TempSave();
                                    }
                                    jQuery.Select(".ui-autocomplete").RemoveClass("AboveHider");
                                    Ask();
                                });
        }

        /// <summary>
        /// The work is deferred, so when completion runs first its _noblur flag makes this return.
        /// Otherwise it restores the prompt and fades out and removes the asker.
        /// </summary>
        private void Cancel(jQueryEvent e)
        {
            Snsb.Defer(delegate
                       {
                           if (_noblur)
                               return;

                           ClickMsg();
                           _asker.FadeOut(250, delegate
                                               {
                                                   _input.Remove();
                                                   _asker.Remove();
                                                   _asker = _input = null;
                                               });
                       });
        }

        /// <summary>
        /// An empty cloud removes the session entry instead of saving an empty grid, just as
        /// TheGrid gives null when empty.
        /// </summary>
        public void TempSave()
        {
            if (CloudItems.Count > 0)
            {
                var gridToSave = new SavedGrid {name = Name, items = CloudItems};
                Storage.SetSession(GridCloudKey, gridToSave, true);
            }
            else
                Storage.RemoveSession(GridCloudKey);
        }

        /// <summary>
        /// Shows the prompt and sizes the container before the opening animation.
        /// </summary>
        protected override void BeforeSlideOpen(jQueryObject el)
        {
            ClickMsg();
            AdjustContainerHeight(CloudItems);
        }

        /// <summary>
        /// Items are drawn 50 ms after opening, so their positions are measured against the opened
        /// box.
        /// </summary>
        protected override void AfterSlideOpen(jQueryObject el)
        {
            Snsb.Defer(Reshow, 50);
        }

        /// <summary>
        /// TempOpen and TempClose keep the element measurable during sizing. Example without the
        /// border, with an 80px box and a 20px item: top is RandomOf(80 + 100 - 20) - 76, that is
        /// RandomOf(160) - 76. Left is RandomOf(box width minus the item width at the chosen font)
        /// - 1.
        /// </summary>
        private void CalcPosition(jQueryObject item)
        {
            bool open = TempOpen();
            int w = Element.GetWidth();
            _f = (Snsb.RandomOf(MaxFontSize)) + 10;
            _t = Snsb.RandomOf(Element.GetHeight() + _extraHeight - item.GetHeight()) - _aboveTop;
            int maxWidth = w - WidthAtFont(item, _f);
            _l = Snsb.RandomOf(maxWidth) - 1;
            TempClose(open);
        }

        /// <summary>
        /// Height is the larger of _baseHeight and 0.65px per character across all items, truncated
        /// by ParseInt. Example: 300 characters give 195, above the bordered base of 150, while 100
        /// characters give 65, so the base wins.
        /// </summary>
        private void AdjustContainerHeight(List<string> items)
        {
            bool open = TempOpen();
            int count = 0;
            foreach (var item in items)
            {
                count += item.Length;
            }
            Inform.Debug("GridCloud ShowItem char count = {0}", count);
            int height = Math.Max(_baseHeight, Number.ParseInt(count * 0.65));
            Element.Height(height);
            TempClose(open);
        }

        /// <summary>
        /// Empty text is skipped. The element starts hidden so that Animate's first fade takes 1 ms
        /// instead of 1700.
        /// </summary>
        private void ShowItem(string text)
        {
            if (Snsb.IsEmpty(text))
                return;

            jQueryObject item = jQuery.FromHtml("<div class='GridCloudItem'/>").Text(text).AppendTo(Element);
            item.Hide();
            Animate(item);
        }

        /// <summary>
        /// Runs an endless loop for each item. The item fades out at its current spot, jumps to a
        /// second random position and font, and fades in over 1700 ms. It then drifts toward the
        /// first position and font over 17500 ms plus RandomOf(5000) with easeOutCubic. On
        /// completion Reanimate starts the loop again.
        /// </summary>
        private void Animate(jQueryObject item)
        {
            int duration;
            if (item.Is(":visible"))
                duration = 1700;
            else
                duration = 1;
            CalcPosition(item);
            // The first position is kept in locals because the next CalcPosition call overwrites
            // _l, _t and _f.
            int l = _l;
            int t = _t;
            int f = _f;
            CssTransition.FadeOut(item, duration,
                                  delegate
                                  {
                                      CalcPosition(item);
                                      // Wraps at the larger of the two font sizes, so the line
                                      // break also covers the bigger end of the drift.
                                      Wrap(item, Math.Max(f, _f));
                                      string[]
                                          shadowColors
                                              = new[]
                                                {
                                                    "rgba(255, 0, 0, 0.9)", "rgba(0, 255, 0, 0.9)",
                                                    "rgba(0, 0, 255, 0.9)", "rgba(255, 255, 0, 0.9)", "rgba(0, 255, 255, 0.9)", "rgba(255, 0, 255, 0.9)", "rgba(255, 255, 255, 0.9)"
                                                };
                                      string shadowColor = shadowColors[Snsb.RandomOf(shadowColors.Length) - 1];

                                      item.CSS(new Dictionary
                                               {{"text-shadow", "1px 0px 20px " + shadowColor}, {"top", _t}, {"left", _l}, {"font-size", _f}});
                                      CssTransition.FadeIn(item.Hide(), 1700,
                                                           delegate
                                                           {
                                                               CssTransition.Animate(item, new Dictionary{{"font-size", f}, {"left", l}, {"top", t}},
                                                                            new Dictionary {{"duration", Snsb.RandomOf(5000) + 17500}, {"easing", "easeOutCubic"}, {"complete", (Action)delegate { Reanimate(item); }}});
                                                           });
                                  });
        }

        /// <summary>
        /// When the item at fontSize would exceed 88% of the container width, the text is split
        /// once at the last space at or before 5/8 of its length. Each half is HTML-encoded around
        /// a &lt;br/&gt;. Example: a 40-character text starts searching at index 25. With no space
        /// found before index 0, the text stays on one line.
        /// </summary>
        private void Wrap(jQueryObject item, int fontSize)
        {
            int width = Element.GetWidth();
            int w = WidthAtFont(item, fontSize);
            if (w > (width * 0.88))
            {
                string text = item.GetText();
                int i = text.Length * 5/8;
                while (text.CharAt(i) != ' ' && i > 0)
                    i--;
                if (i > 0)
                {
                    text = EncodeText(text.Substring(0, i)) + "<br/>" + EncodeText(text.Substr(i + 1));
                    item.Html(text);
                }
            }
        }

        /// <summary>
        /// Encodes text as HTML by setting it as a detached div's text and reading back the markup.
        /// </summary>
        private static string EncodeText(string text)
        {
            return jQuery.FromHtml("<div/>").Text(text).GetHtml();
        }

        /// <summary>
        /// Scales the rendered width by fontSize over the current pixel font size, dividing first
        /// in integers. Example: a 150px-wide item at 16px, asked at 24px, gives 150 / 16 = 9, then
        /// 9 * 24 = 216.
        /// </summary>
        private static int WidthAtFont(jQueryObject item, int fontSize)
        {
            return item.GetWidth() / Number.ParseInt(item.GetCSS("font-size")) * fontSize;
        }

        private void Reanimate(jQueryObject el)
        {
            Animate(el);
        }

        /// <summary>
        /// Deferred. Unless the current step has been visited more than once, the cloud is erased
        /// first, so a repeat visit keeps earlier entries. The cloud and the widget are raised with
        /// AboveHider, and a 100 ms poll keeps the count bubble current. Once at least five items
        /// exist, the bubble is updated once more, the step is marked done and afterFn runs if
        /// given.
        /// </summary>
        public void PopEditInstance(TuWidget tu, Action afterFn)
        {
            Snsb.Defer(delegate
                       {
                           TuStep step = tu.Data.CurrentStep;
                           if (!(step.visitCount > 1))
                               DoOnErase();
                           jQuery.Select("#WheelLoadingMsg").Remove();
                           Element.AddClass("AboveHider");
                           jQuery.Select("#TuWidget").AddClass("AboveHider");
                           int cnt = 0;
                           // Updates the count bubble only when the count changes; it is polled
                           // every 100 ms until the cloud dies (a new cloud's Die stops the old timer).
                           Action bblFn = delegate
                                          {
                                              int count = CloudItems.Count;
                                              if (count != cnt)
                                              {
                                                  cnt = count;
                                                  jQueryObject bubble = jQuery.Select("#CloudItemBubble");
                                                  if (bubble.Length == 0)
                                                      bubble = jQuery.FromHtml("<span id='CloudItemBubble'/>").AppendTo(Element);
                                                  bubble.Html(count.ToString());
                                              }
                                          };
                           _bblInterval = Window.SetInterval(bblFn, 100);
                           Snsb.WaitOn(delegate(object o)
                                       {
                                           bblFn();
                                           tu.StepDone();
                                           if (afterFn != null)
                                               afterFn();
                                       }, () => CloudItems.Count >= 5, -1);
                           Surface.Hider(true);
                       });
        }

        /// <summary>
        /// Waits until a cloud instance exists before delegating, so it can be called before the
        /// cloud is built.
        /// </summary>
        public static void PopEdit(TuWidget tu, Action afterFn)
        {
            Snsb.WaitOn(delegate { _instance.PopEditInstance(tu, afterFn); }, () => (_instance != null));
        }
    }
    /// <summary>
    /// This guy just contains a list of cloud items, plus a name of this collection to memorialize for later editing
    /// </summary>
    public sealed class SavedGrid
    {
        /// <summary>
        /// When built by TheGrid or TempSave, this is the live CloudItems list.
        /// </summary>
        public List<string> items;
        public string name;
    }
}
