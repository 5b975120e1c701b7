/*
 * Builds and runs an interactive pie-shaped wheel inside a host element. The wheel has numbered
 * segments painted on two stacked canvases, and each segment's text is laid out as curved rows of
 * boxes. The constructor wraps the host and defers the first DrawWholeWheel, which paints the pie,
 * controls and centre text. If injected data is waiting, DrawWholeWheel then draws each segment
 * through DrawTo and sets WheelComplete. DrawTo fits text by shrinking the font in steps through
 * DrawText, PrintWrap, BoxWrap and DrawTextLoop, which share instance fields, so runs are
 * serialised by _drawToIng. Clicks are turned into an angle and a segment and routed to the wheel
 * definition's handlers or to the slice editors. The static Instance, InjectData and
 * OnAfterCreateWheel fields carry state across ReWheel rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Html;
using System.Runtime.CompilerServices;
using jQueryApi;
using jQueryApi.UI;
using jQueryApi.UI.Widgets;
using NsbMath;
using ZendeNex;

namespace MagicWheel
{
	public class Wheel
	{
		/// <summary>
		/// Stylesheet added once per page by the constructor. Every %dia% is replaced with twice
		/// Wp.Radius, so a radius of 300 gives 600px wrappers.
		/// </summary>
		const string Css = @"
html.local-wheel {
    height: 100%;
}
xxxbody {
    background-color: transparent !important;
    font-family: 'PT Serif' !important;
}
body.local-wheel {
	xxxbackground: url('nsb/fw/images/background.png') !important;
	background-size: 100% 100% !important;
	background-repeat: no-repeat !important;
    height: 100%;
    margin: 0 !important;
    box-sizing: border-box !important;
}
button {
    padding: 10px 14px;
    background-color: #67A4C7;
    font-size: 14px;
    color: #FFF;
    border: none;
    opacity: 0.8;
    border-radius: 5px;
}
button:hover {
    opacity: 1;
}
#FwCenter {
    position: relative;
    xwidth: 100%;
    margin: 0;
    padding: 75px 0 50px 0;
    -webkit-user-select: none;
    -moz-user-select: none;
    -khtml-user-select: none;
    -ms-user-select: none;
}
.iframe-wheel #FwCenter {
    margin-top: 0;
    padding-top: 75px;
}

#FwOuter {
    position: relative;
    width: %dia%px;
    height: %dia%px;
    margin: 0 54px;
    border: none;
    overflow: visible;
}
.WheelWheel {
    position: relative;
    margin: 0 auto;
    width: %dia%px;
    height: %dia%px;
    border: none;
    overflow: visible;
}
#Pie {
    position: absolute;
    width: 100%;
    height: 100%;
    opacity: 0.7;
    z-index: -1000;
}
#PieBack {
    position: absolute;
    width: 100%;
    height: 100%;
    opacity: 1;
    z-index: -1001;
}
.piebox {
    position: absolute;
    border: 1px solid transparent;
    font-family: 'PT serif', Georgia, 'Times New Roman';
    text-align: center;
    padding: 0;
    margin: 0;
    z-index: 2;
}
.wheelPieces {
    overflow: hidden;
}
.piece {
    position: absolute;
    padding: 0;
    margin: 0;
    z-index: 1;
}
.nowrap {
    white-space: nowrap;
    /*overflow: hidden;*/
}
.SegmentNum {
    position: absolute;
    width: 100%;
    top: 4px;
    left: 0;
    text-align: center;
/*    -webkit-transform: rotate(180deg);
    -o-transform: rotate(180deg);
    -ms-transform: rotate(180deg);
    transform: rotate(180deg);
*/
}
.OuterMask {
    position: absolute;
    top: -200px;
    width: 100%;
    height: 200px;
    z-index: 5;
}
#CenterText {
    position: absolute;
    width: 120px;
    height: 120px;
    margin: 0;
    padding: 0;
    font-family: 'PT serif', Georgia, 'Times New Roman';
    font-size: 32px;
    line-height: 40px;
    font-weight: bold;
    z-index: 5;
    overflow: hidden;
    cursor: default;
}
#CenterText .CenterCenter {
    width: 120px;
    height: 120px;
    margin: 0;
    padding: 0;
    display: table-cell;
    vertical-align: middle;
    text-align: center;
}
#Choosers {
    position: absolute;
    width: 18px;
    top: 0;
    right: 0;
    z-index: 20;
}
#Choosers .Swatch {
    width: 16px;
    height: 16px;
    margin: 2px 0 0 0;
    cursor: pointer;
    opacity: 0.65;
    -webkit-border-radius: 8px;
    -moz-border-radius: 8px;
    border-radius: 8px;
}
#Choosers .Swatch.selected:after {
    content: '\2190';
    position: relative;
    top: -5px;
    right: 7px;
    display: block;
    font-size: 18px;
    font-weight: bold;
    color: #006;
    z-index: -2;
}
#Choosers .Swatch:hover {
    opacity: 1.0;
}
#Choosers .Swatch:hover:after {
    content: '\2190';
    position: relative;
    top: -5px;
    right: 10px;
    display: block;
    font-size: 18px; 
    font-weight: bold;
    color: #006;
    z-index: 0;
}
#ClearBtn {
    position: absolute;
    left: 20px;
    bottom: 5px;
    z-index: 20;
}
#SaveBtn {
    position: absolute;
    display: none;
    right: 20px;
    bottom: 5px;
    z-index: 20;
}
img.stylable.desaturate {
    -webkit-filter: grayscale(100%);
    -moz-filter: grayscale(100%);
    filter: grayscale(100%);
    opacity: 0.55;
}
.SaveMsg {
    text-align: left;
}
.SaveMsg a { cursor: pointer; }
div.PnxPop.SaveMsgPop button.OkBtn {
    width: 140px;
    right: 40px;
}
div.PnxPop.SaveMsgPop button.CancelBtn {
    width: 140px;
    left: 40px;
}
textarea.OnTextCopy {
    position: absolute;
    box-sizing:border-box;
    top: 0;
    left: 0;
    right: 0;
    bottom: 0;
    width: 100%;
    height: 100%;
    margin: 0;
    padding: 2px 4px;
    color: black;
    background: white;
    font-size: 1em;
}
#WheelSprite1 {
    position: absolute;
    top: -51px;
    left: 387px;
    width: 118px;
    height: 118px;
    z-index: -2000;
    animation: spincc 6277ms infinite linear;
    background-image: url('nsb/fw/images/gear118.png');
    background-size: cover;
}
#WheelSprite2 {
    position: absolute;
    top: 0px;
    left: 464px;
    width: 188px;
    height: 188px;
    z-index: -2000;
    animation: spincw 10000ms infinite linear;
    background-image: url('nsb/fw/images/gear188.png');
    background-size: cover;
}
#WheelSprite3 {
    position: absolute;
    top: 407px;
    left: 69px;
    width: 317px;
    height: 317px;
    z-index: -2000;
    animation: spincc 16862ms infinite ease-out;
    background-image: url('nsb/fw/images/gear317.png');
    background-size: cover;
}
";

		/// <summary>
		/// HTML body of the dialog opened by OnSave. Its three items match that dialog's three
		/// buttons.
		/// </summary>
		private const string SaveMsg = @"
<h3>You can</h3>
<ol class='SaveMsg'>
<li>Save your wheel privately so that you can access it later.</li>
<li>Share a copy of your wheel which can be viewed by others and shared on social networks.</li>
<li>Copy and Paste the text of your wheel.</li>
</ol>
";

		//events
		public const string AfterCreateWheelEv = "WheelEndLoadEv";

		//topic
		public const string FwTopic = "/Pnx/Item/FocusWheel"; // prefix

		//class static ----------------------------------------
		public static Wheel Instance;
		/// <summary>
		/// Data waiting to be drawn into the next wheel built. DrawWholeWheel moves it into
		/// Input.Data and sets this back to null, so it is applied once.
		/// </summary>
		public static FwData InjectData;
		/// <summary>
		/// Run once after a wheel finishes building, then cleared. ReWheel sets it before
		/// rebuilding.
		/// </summary>
		public static Action OnAfterCreateWheel;
		/// <summary>
		/// Row boxes computed by DrawText for the segment being drawn, from the rim inward. DrawTo
		/// pairs them by index with the row divs.
		/// </summary>
		private readonly List<Cpt> _boxes = new List<Cpt>();
		/// <summary>
		/// Sample texts for FillTestData: index 0 goes to the were text, 1 to the centre, then one
		/// per segment until the "-" entry.
		/// </summary>
		private readonly List<string> _txts = new List<string>
		{
			"x",
			"x",
			"Hello there, how are you today?",
			"Grumpy wizards make toxic brew for the evil queen and jack.",
			"The quick red fox jumps over the lazy brown dog. Over the clover is the end of the rainbow. Pie in the sky is red and green on tuesday. Oh give me a home where the buffalo roam and the deer and the antelope play and seldom is heard a discouraging word.",
			"The quick red fox jumpes over the lazy brown dog. Over the clover is the end of the rainbow. Pie in the sky is red and green on tuesday. Oh give me a home where it roams.",
			"-"
		};
		public readonly jQueryObject FwEl;
		public readonly jQueryObject FwOuterEl;
		public readonly List<Input> Slices = new List<Input>();
		public HeartBalloons Balloons;
		/// <summary>
		/// Total degrees the element has been spun by SpinWheel. OnClick adds it back when mapping
		/// a click to a segment.
		/// </summary>
		public double CurrentRotation;
		public double Cx;
		public double Cy;
		public jQueryObject PieceEl;
		/// <summary>
		/// Reset to Wp.InitialRotation on each full draw. It is subtracted in XyToDeg and added in
		/// SegmentToDeg.
		/// </summary>
		public double Rotated;
		public AppStyle Style;
		/// <summary>
		/// False while DrawWholeWheel runs and true once any injected text has been drawn.
		/// AfterWheel waits on it.
		/// </summary>
		public bool WheelComplete;
		public WheelDef Wp;
		private jQueryObject _boxer;
		private Canvas _canvas;
		private Canvas _canvasBack;
		private jQueryObject _canvasBackEl;
		private int _canvasCx;
		private int _canvasCy;
		private jQueryObject _canvasEl;
		private bool _clearing;
		private Ctx _ctx;
		/// <summary>
		/// The last cursor's colour key and angles are kept so ReDrawCursor can repaint it after
		/// the wheel is redrawn.
		/// </summary>
		private string _cursorColorKey;
		private int _cursorDegEnd;
		private int _cursorDegStart;
		private bool _cursorIsShown;
		private List<jQueryObject> _divs;
		/// <summary>
		/// True while one DrawTo run is in progress. The fitting steps share _px, _words, _divs and
		/// _boxes, so other calls must wait.
		/// </summary>
		private bool _drawToIng;
		private bool _innerClickDone;
		/// <summary>
		/// Line height in px, the integer part of 1.25 times _px.
		/// </summary>
		private int _lh;
		private int _pieIdx;
		private string _pieText;
		/// <summary>
		/// Current font size in px. It starts at Wp.PxMax on every DrawTo and is lowered by
		/// DrawTextLoop.
		/// </summary>
		private int _px;
		/// <summary>
		/// Set by PrintWrap or BoxWrap when the words did not fit the rows at the current size.
		/// </summary>
		private bool _retry;
		private bool _saving;
		/// <summary>
		/// Index into _words of the first word not yet placed in a row.
		/// </summary>
		private int _wordIdx;
		private string[] _words;

		/// <summary>
		/// Count of wheels shown since load. The first wheel builds after 2000 ms and later ones
		/// after 200 ms.
		/// </summary>
		private static int _shows;
		//-----------------------------------------------------

		public Wheel(jQueryObject fw, WheelDef wp, FwData initialData)
		{
			// Sets the singleton and the wrappers at once, but builds the canvases and draws only
			// after a deferral.
			Wp = wp;
			fw.Empty();
			Instance = this;
			PrefixFree.AddStyleOnce(typeof(Wheel).FullName, Css.Replace("%dia%", (Wp.Radius * 2).ToString()));
			// Initial data with at least one segment sets the spoke count before Wp.Overrides
			// runs, so the segment count follows the saved data.
			if (initialData != null && initialData.segs.Count > 0)
			{
				InjectData = initialData;
				WheelDef.InjectNewSpokes = initialData.segs.Count;
				Wp.Overrides();
			}
			fw.AddClass("WheelWheel");
			_px = Wp.PxMax;
			fw.Wrap("<div id='FwOuter'/>");
			jQuery.Select("#FwOuter").Wrap("<div id='FwCenter'/>");
			// With no host element the constructor stops here, so FwEl and FwOuterEl stay unset.
			if (fw.Length == 0)
			{
				return;
			}
			FwEl = fw;
			// The outer wrapper starts hidden and fades in once the canvases have been added.
			FwOuterEl = fw.Closest("#FwOuter")
				.Hide();
			// One delegated handler on the outer wrapper serves the wheel, the centre text and the
			// hearts, including elements added after this call.
			FwOuterEl.On("click", ".WheelWheel, #CenterText, #OuterHearts", OnClick);
			var delay = _shows > 0 ? 200 : 2000;
			Snsb.Defer(delegate
			{
				_shows++;
				// PieBack holds the white disc and Pie holds the segments and cursor, both
				// Wp.Square pixels across. _canvasEl is then repointed from the wrapping div to
				// the Pie canvas.
				_canvasEl = jQuery.FromHtml("<div>" +
											"<canvas id='PieBack' width='" + Wp.Square +
											"' height='" + Wp.Square + "'/>" +
											"<canvas id='Pie' width='" + Wp.Square +
											"' height='" + Wp.Square + "'/>" +
											"</div>")
					.AppendTo(FwEl);
				_canvasBackEl = jQuery.Select("#PieBack", _canvasEl);
				_canvasEl = jQuery.Select("#Pie", _canvasEl);
				PieceEl = jQuery.FromHtml("<div class='wheelPieces'/>")
					.AppendTo(FwEl);
				FwOuterEl.FadeIn(1200);
				DrawWholeWheel(delegate
				{
					// Only the current wheel redraws on a resize.
					jQuery.FromObject(Window.Self)
						.Off("resize").Resize(RedrawWheel);
					My.Ping(My.KyNewFwPage);
				});
			}, delay);
		}

		/// <summary>
		/// Tries four selectors in turn and returns the first non-empty match. If all four are
		/// empty, the last, empty set is returned.
		/// </summary>
		public static jQueryObject DocumentAnchor
		{
			get
			{
				var anchor = jQuery.Select(".WheelInPage")
					.Closest("#wsite-content>div");
				anchor = anchor.Length > 0 ? anchor : jQuery.Select("#FwCenter")
					.Parent();
				anchor = anchor.Length > 0 ? anchor : jQuery.Select(".WheelInPage")
					.Parent();
				anchor = anchor.Length > 0 ? anchor : jQuery.Select("#wsite-content>div")
					.First();
				return anchor;
			}
		}

		public Ctx WheelCtx
		{
			get
			{
				return _ctx;
			}
		}

		public bool CursorIsShown
		{
			get
			{
				return _cursorIsShown;
			}
			set
			{
				_cursorIsShown = value;
			}
		}

		[AlternateSignature]
		public void RedrawWheel() { RedrawWheel((object)null); }
		[AlternateSignature]
		public void RedrawWheel(Action after) { RedrawWheel((object)after); }
		/// <summary>
		/// The three RedrawWheel forms share one script function. When given a function or a
		/// window resize event, the text is redrawn (then the function called) after the wheel. No
		/// argument redraws the wheel only.
		/// </summary>
		public void RedrawWheel(object e)
		{
			// A resize event object is not an Action, so fn is null and only the text is redrawn
			// after the wheel.
			var fn = e as Action;
			//redraw in case of resize event from Window
			DrawWholeWheel(e != null ? (Action)delegate
			{
				DrawAllText();
				if (fn != null) fn();
			} : null);
		}

		/// <summary>
		/// Picks the wheel definition from the first host id found, in a fixed order. Every path
		/// breaks on the first pass, so the loop only serves as a block to leave. With no host
		/// found, no wheel is created.
		/// </summary>
		public static void StartWheel(FwData initialData)
		{
			while (true)
			{
				var fw = jQuery.Select("#FocusWheel");
				if (fw.Length > 0)
				{
					new Wheel(fw, new FocusWheel(), initialData);
					break;
				}
				fw = jQuery.Select("#HopoWheel");
				if (fw.Length > 0)
				{
					new Wheel(fw, new HopoWheel(), initialData);
					break;
				}
				fw = jQuery.Select("#YesWheel");
				if (fw.Length > 0)
				{
					new Wheel(fw, new YesWheel(), initialData);
					break;
				}
				fw = jQuery.Select("#GratitudeWheel");
				if (fw.Length > 0)
				{
					new Wheel(fw, new UrTenWheel(), initialData);
					break;
				}
				if (Window.Location.Pathname.IndexOf("index.html") >= 0)
				{
					break;
				}
				break;
			}
		}
		[AlternateSignature]
		public static void ReWheel() { ReWheel(null); }
		/// <summary>
		/// Clears the current wheel and inserts an empty element with the old host id before the
		/// #FwCenter wrapper. It then fades the old wrapper out, removes it and calls StartWheel to
		/// build a new wheel on that element. afterCreateWheel runs when the new wheel completes.
		/// </summary>
		public static void ReWheel(Action afterCreateWheel)
		{
			var el = Instance.FwEl;
			var id = el.GetAttribute("id");
			if (Instance != null)
			{
				OnAfterCreateWheel = afterCreateWheel;
				Instance.Clear();
			}
			// Before returns the same set, so el is now the #FwCenter wrapper. The fade and
			// removal therefore take the whole old wheel, while the new empty host stays.
			el = el.Closest("#FwCenter")
				.Before("<div id='" + id + "'/>");
			el.FadeOut(300,
				delegate
				{
					el.Remove();
					StartWheel(null);
				});
		}

		/// <summary>
		/// Waits for the current wheel to complete, then queues the trimmed data in InjectData and
		/// rebuilds. The new wheel picks the data up in DrawWholeWheel, because StartWheel passes
		/// no initial data.
		/// </summary>
		public static void ReloadWheel(FwData data, int spokes)
		{
			AfterWheel(delegate
			{
				RespokeWheel(data, spokes);
				ReWheel(Instance.Wp.OnReWheel);
			});
		}

		/// <summary>
		/// Expects spokes to be no more than data.segs.Count, since it indexes data.segs directly.
		/// </summary>
		public static void RespokeWheel(FwData data, int spokes)
		{
			//inject new spokes
			WheelDef.InjectNewSpokes = spokes;
			// The deep copy keeps data's other fields, and the segment list is refilled from the
			// original. For example, spokes 5 on eight-segment data keeps segments 0 to 4.
			InjectData = (FwData)jQuery.Extend(true, new FwData(), data);
			InjectData.segs.Clear();
			for (var i = 0; i < spokes; ++i)
			{
				InjectData.segs.Add(data.segs[i]);
			}
		}

		public void Clear()
		{
			// Clearing Instance makes any DrawTo still queued for this wheel return without
			// drawing.
			Input.Clear();
			ShowTimes.RemoveAll();
			Instance = null;
		}

		public int CanvasTop
		{
			get
			{
				return _canvasEl.GetOffset()
					.Top;
			}
		}

		public int CanvasLeft
		{
			get
			{
				return _canvasEl.GetOffset()
					.Left;
			}
		}

		public void DrawWholeWheel(Action fn)
		{
			// Full draw: rebuilds the piece divs and paints the canvas now. After 200 ms it draws
			// the centre, hearts and cursor, then any injected text, and finally sets
			// WheelComplete.
			WheelComplete = false;
			// 7 segments give 51.43 degrees per piece.
			var seg = 360d / Wp.Segs;
			Rotated = Wp.InitialRotation;
			var newWheel = true;
			_canvas = (Canvas)_canvasEl[0];
			_canvasBack = (Canvas)_canvasBackEl[0];
			_canvasCx = _canvasEl.GetWidth() / 2;
			_canvasCy = _canvasEl.GetHeight() / 2;
			// On a redraw the Slices already exist, so only the piece divs are replaced and each
			// Input gets its new element. On a first draw one Input is made per segment.
			if (Slices.Count > 0)
			{
				newWheel = false;
				jQuery.Select(".piece", FwEl)
					.Remove();
			}
			for (var i = 0; i < Wp.Segs; ++i)
			{
				var p = jQuery.FromHtml("<div class='piece' id='Piece" + i + "'/>")
					.CSS(
						new Dictionary(
							"width",
							"100%",
							"height",
							"100%"
							)
						)
					.AppendTo(PieceEl)
					.Append("<div class='SegmentNum'>" + (i + 1) + "</div>");
				if (newWheel)
				{
					Slices.Add(new Input(this, i, p));
				}
				else
				{
					Slices[i].UpdateDisplay(p);
				}
				// Piece i turns by seg times i degrees, e.g. 0, 45, 90 and so on with 8 segments.
				RawRotate(p, seg * i);
			}

			_ctx = _canvas.getContext("2d");
			_ctx.lineWidth = 2;
			// The centre lies one radius plus the padding from the canvas's top-left corner.
			Cx = Wp.Radius + Wp.Pad;
			Cy = Wp.Radius + Wp.Pad;
			// Style is built on the new context before ClearCanvas and DrawWheel, which read its
			// colours.
			Style = new AppStyle(_ctx, Cx, Cy, Wp.Radius);
			ClearCanvas();
			DrawWheel();
			DrawInnerCircle();
			DrawControls();
			Snsb.Defer(delegate
			{
				DrawCenter(Wp.ClickHere);
				if (newWheel)
				{
					Balloons = new HeartBalloons()
						.AppendTo(FwEl);
				}
				if (fn != null)
				{
					fn();
				}
				// Runs after fn, so a shown cursor is repainted over the wheel just drawn.
				ReDrawCursor();
				// Input.Data takes the injected data, and InjectData is cleared so a later redraw
				// does not apply it again. Segments beyond Wp.Segs are skipped.
				if (InjectData != null)
				{
					Input.Data = InjectData;
					InjectData = null;
					Snsb.Defer(delegate
					{
						var i = 0;
						foreach (var segText in Input.Data.segs)
						{
							if (i < Wp.Segs)
							{
								// Each DrawTo waits behind _drawToIng, so the segments are laid
								// out one after another.
								DrawTo(segText, i++);
							}
						}
						if (!Snsb.IsEmpty(Input.Data.were) &&
							!string.IsNullOrEmpty(Input.Data.were.Trim()))
						{
							Slices[0].DrawWere(Input.Data.were);
						}
						if (!Snsb.IsEmpty(Input.Data.yatta) &&
							!string.IsNullOrEmpty(Input.Data.yatta.Trim()))
						{
							DrawCenter(Input.Data.yatta);
						}
						Balloons.ReHeart();
						Yatta.OnYatta();
						// The callback runs once and is cleared on both paths. WheelComplete is
						// set last, so AfterWheel waiters see the finished wheel.
						if (OnAfterCreateWheel != null)
						{
							OnAfterCreateWheel();
						}
						OnAfterCreateWheel = null;
						WheelComplete = true;
					}, -1);
				}
				else
				{
					if (OnAfterCreateWheel != null)
					{
						OnAfterCreateWheel();
					}
					OnAfterCreateWheel = null;
					WheelComplete = true;
				}
				// A redraw replaces the spokes selector.
				ReSpoke.RemWidget();
				if (!Input.Data.hideSegSelect)
				{
					ReSpoke.AddWidget();
				}
			}, 200);

			// The sprite divs are added only on the first draw. Prepending in reverse leaves them
			// in order 1 to 8 at the top of FwEl.
			if (jQuery.Select("#WheelSprite1", FwEl)
				.Length == 0)
			{
				jQuery.FromHtml("<div id='WheelSprite8'/>")
					.PrependTo(FwEl);
				jQuery.FromHtml("<div id='WheelSprite7'/>")
					.PrependTo(FwEl);
				jQuery.FromHtml("<div id='WheelSprite6'/>")
					.PrependTo(FwEl);
				jQuery.FromHtml("<div id='WheelSprite5'/>")
					.PrependTo(FwEl);
				jQuery.FromHtml("<div id='WheelSprite4'/>")
					.PrependTo(FwEl);
				jQuery.FromHtml("<div id='WheelSprite3'/>")
					.PrependTo(FwEl);
				jQuery.FromHtml("<div id='WheelSprite2'/>")
					.PrependTo(FwEl);
				jQuery.FromHtml("<div id='WheelSprite1'/>")
					.PrependTo(FwEl);
			}
		}

		public void DrawAllText()
		{
			// Segments are drawn on staggered deferrals by ReDrawSegAsync, and a null segment is
			// drawn as empty text.
			for (var i = 0; i < Input.Data.segs.Count; ++i)
			{
				ReDrawSegAsync(Input.Data.segs[i] ?? "", i);
			}
			DrawCenter(Input.Data.yatta);
		}

		[AlternateSignature]
		public void DrawTo(string text, int pieIdx) { DrawTo(text, pieIdx, null); }

		/// <summary>
		/// Lays out one segment: it stores the text in Input.Data.segs, then DrawText and
		/// DrawTextLoop shrink the font until the words fit the rows. Finally each row div is bent
		/// by its box's radius and fn is called.
		/// </summary>
		public void DrawTo(string text, int pieIdx, Action fn)
		{
			// A wheel cleared by ReWheel draws nothing more.
			if (Instance != this)
			{
				return;
			}
			// A call made while another run is active retries every 13 ms until the flag is
			// released.
			if (_drawToIng)
			{
				Snsb.Defer(delegate { DrawTo(text, pieIdx, fn); }, 13);
				return;
			}
			_drawToIng = true;
			_px = Wp.PxMax;
			_pieIdx = pieIdx;
			_pieText = text ?? "";
			_words = _pieText.Split(" ");
			_divs = Slices[pieIdx].Divs;
			Input.Data.segs[pieIdx] = text;
			FwEl.CSS(new Dictionary("color", Style.textColor));
			DrawText(delegate
			{
				DrawTextLoop(delegate
				{
					var c = 0;
					// PrintWrap adds one div per box starting from the first box, so index c pairs
					// each div with its row's radius.
					foreach (var el in _divs)
					{
						var r = _boxes[c++].r;
						el.Bend(
							new Dictionary(
								"radius",
								r
								)
							);
					}
					if (fn != null)
					{
						fn();
					}
					// The flag is released only after fn, so fn completes before the next queued
					// DrawTo starts.
					_drawToIng = false;
				});
			});
		}

		private void DrawTextLoop(Action fn)
		{
			// The step shrinks with the size: 4 above 35, 3 above 20, 2 above 12, else 1. From 40
			// the sizes go 36, 32, 29, 26, 23, 20, 18.
			if (_px > 35)
			{
				_px -= 4;
			}
			else if (_px > 20)
			{
				_px -= 3;
			}
			else if (_px > 12)
			{
				_px -= 2;
			}
			else
			{
				_px--;
			}
			// A failed layout is retried on a 5 ms deferral. Below 8px the loop stops and calls fn
			// with the last layout.
			if (_retry && _px >= 8)
			{
				Snsb.Defer(
					delegate
					{
						DrawText(
							delegate
							{
								DrawTextLoop(fn);
							});
					}, 5);
			}
			else
			{
				fn();
			}
		}
		private void DrawText(Action fn)
		{
			// Removes the previous row divs, then builds row boxes from the rim inward until they
			// reach InnerRadius. PrintWrap then fills those boxes.
			if (_divs.Count > 0)
			{
				foreach (var div in _divs)
				{
					div.Remove();
				}
				_divs.Clear();
			}
			_boxes.Clear();
			// SlicePadding is 15 minus Segs degrees, trimmed from each side of the arc. For 8
			// segments the half arc is 22.5, so the lines span 254.5 to 285.5 degrees, centred
			// on 270, the top of the canvas.
			Wp.SlicePadding = 15 - Wp.Segs;
			// For example, _px 26 gives 32.5, parsed to a line height of 32.
			_lh = ("" + (_px * 1.25)).ParseInt();
			var halfSlice = 360d / Wp.Segs / 2;
			var angle1 = 270 - halfSlice + Wp.SlicePadding;
			var angle2 = 270 + halfSlice - Wp.SlicePadding;
			const int innerPad = 14;
			double tweakExtra;
			// Counts above 10 get no offset.
			switch (Wp.Segs)
			{
				case 2:
					tweakExtra = -245;
					break;
				case 3:
					tweakExtra = -90;
					break;
				case 4:
					tweakExtra = -45;
					break;
				case 5:
					tweakExtra = -24;
					break;
				case 6:
					tweakExtra = -16;
					break;
				case 7:
					tweakExtra = -12;
					break;
				case 8:
					tweakExtra = -6;
					break;
				case 9:
					tweakExtra = -4;
					break;
				case 10:
					tweakExtra = -3;
					break;
				default:
					tweakExtra = 0;
					break;
			}
			// The first row sits one line plus innerPad inside the rim, and each later row is one
			// line further in. With radius 300 and _lh 32, h runs 254, 222, 190 and so on while it
			// stays above InnerRadius.
			var h = Wp.Radius - _lh - innerPad;
			for (; h > Wp.InnerRadius; h -= _lh)
			{
				var x1 = Cx - Wp.Pad - 2d - 8d + Math.Cos(angle1.ToRadians()) * h;
				var y1 = Cy - Wp.Pad - 2d + tweakExtra + Math.Sin(angle1.ToRadians()) * h;
				var x2 = Cx + Math.Cos(angle2.ToRadians()) * h;
				var piebox = new Cpt(x1, y1 - _lh, x2 - x1 - Wp.Pad - 2d, _lh, h);
				_boxes.Add(piebox);
			}
			PrintWrap();
			fn();
		}

		private void PrintWrap()
		{
			// Fills the boxes in order, giving each one as many words as BoxWrap finds fit, and
			// stops once the words run out. If every box is used and words remain, _retry is set
			// so DrawTextLoop shrinks the font.
			_wordIdx = 0;
			_retry = false;
			foreach (var box in _boxes)
			{
				var firstWord = _wordIdx;
				BoxWrap(("" + box.w).ParseInt());
				// A single word wider than its box sets _retry inside BoxWrap. The layout is then
				// abandoned with the rows already added.
				if (_retry)
				{
					return;
				}
				// The words placed in this box: firstWord 3 and _wordIdx 7 give words 3 to 6.
				var slice = _words.Extract(firstWord, _wordIdx - firstWord)
					.Join(" ")
					.Trim();
				// The box's l is used as CSS top and t as left. DrawTo later bends the div by the
				// box's r.
				var div = jQuery.FromHtml("<div class='piebox nowrap'/>")
					.Data("txt", slice)
					.Text(slice)
					.CSS(
						new Dictionary
						{
							{
								"top",
								box.l
								},
							{
								"left",
								box.t
								},
							{
								"width",
								box.w
								},
							{
								"height",
								box.h
								},
							{
								"line-height",
								_lh + "px"
								},
							{
								"font-size",
								_px + "px"
								}
						}
						)
					.AppendTo(Slices[_pieIdx].DivPiece);
				_divs.Add(div);
				if (_wordIdx >= _words.Length)
				{
					return;
				}
			}
			_retry = true;
		}

		private void BoxWrap(int width)
		{
			// One offscreen span at -1000px is created and reused; later calls only update its
			// font. It measures growing prefixes of the remaining words.
			if (_boxer == null)
			{
				_boxer = jQuery.FromHtml("<span class=''></span>")
					.CSS(new Dictionary
					{
						{
							"line-height",
							_lh + "px"
							},
						{
							"font-size",
							_px + "px"
							},
						{
							"padding",
							0
							},
						{
							"margin",
							0
							},
						{
							"position",
							"absolute"
							},
						{
							"top",
							-1000
							},
						{
							"left",
							-1000
							}
					})
					.AppendTo("body");
			}
			else
			{
				_boxer.CSS(new Dictionary
					{
						{
							"line-height",
							_lh + "px"
							},
						{
							"font-size",
							_px + "px"
							}
					});
			}
			for (var i = _wordIdx; i < _words.Length; ++i)
			{
				var slice = _words.Extract(_wordIdx, i + 1 - _wordIdx)
					.Join(" ");
				_boxer.Text(slice);
				// Example: if "a bb" fits but "a bb ccc" does not, i is 2 and _wordIdx becomes 2,
				// so the box holds words 0 and 1.
				if (_boxer.GetWidth() > width)
				{
					// When even the first word is too wide, it is skipped into this box and _retry
					// is set.
					if (i <= _wordIdx)
					{
						++i;
						_retry = true;
					}
					_wordIdx = i;
					return;
				}
			}
			// Every remaining word fits, so all of them go in this box.
			_wordIdx = _words.Length;
		}

		public void Rotate(jQueryObject el, double angle)
		{
			// The element turns by -angle, while Rotated records angle plus 90 wrapped once below
			// 360. For example, angle 300 gives Rotated 30.
			Rotated = angle + 90;
			Rotated = Rotated >= 360 ? Rotated - 360 : Rotated;
			RawRotate(el, -angle);
		}

		public static void RawRotate(jQueryObject el, double angle)
		{
			// Checks the vendor-prefixed property names on the element's style object in order and
			// sets only the first one present. If none is present, no transform is set.
			var value = "rotate(" + angle + "deg)";
			var style = el[0].Style;
			if ((bool)Script.Literal("'-webkit-transform' in {0}", style) ||
				(bool)Script.Literal("'webkitTransform' in {0}", style))
			{
				el.CSS("-webkit-transform", value);
			}
			else if ((bool)Script.Literal("'MozTransform' in {0}", style) ||
				(bool)Script.Literal("'-moz-transform' in {0}", style) ||
				(bool)Script.Literal("'mozTransform' in {0}", style))
			{
				el.CSS("-moz-transform", value);
			}
			else if ((bool)Script.Literal("'-ms-transform' in {0}", style) ||
				(bool)Script.Literal("'msTransform' in {0}", style))
			{
				el.CSS("-ms-transform", value);
			}
			else if ((bool)Script.Literal("'-o-transform' in {0}", style) ||
				(bool)Script.Literal("'oTransform' in {0}", style))
			{
				el.CSS("-o-transform", value);
			}
			else if ((bool)Script.Literal("'transform' in {0}", style))
			{
				el.CSS("transform", value);
			}
		}

		public void OnClick(jQueryEvent e)
		{
			// A shift-click fills the sample texts instead of editing.
			if (e.ShiftKey)
			{
				FillTestData();
				e.CancelEvent();
				return;
			}
			ToolTips.ClearTips();
			// Converts to coordinates centred on the canvas with y pointing up. A click 50px right
			// of the canvas's left edge, on a 600px canvas, gives x = -250.
			var x = (e.PageX - CanvasLeft) - _canvasCx;
			var y = _canvasCy - (e.PageY - CanvasTop);
			var rad = (int)Math.Sqrt(x * x + y * y);
			if (rad > Wp.Radius)
			{
				return;
			}
			// Clicks within InnerRadius count as centre clicks. Clicks beyond Radius were already
			// ignored.
			if (rad <= Wp.InnerRadius)
			{
				e.CancelEvent();
				ToolTips.RemoveTip(jQuery.Select("#CenterText"), false);
				if (Wp.OnCenterClick != null)
				{
					_innerClickDone = true;
					Wp.OnCenterClick();
				}
				else
				{
					_innerClickDone = true;
					// Without a handler the centre opens the were editor first while were is empty
					// and not skipped. Otherwise it opens the centre editor unless that is
					// skipped, and otherwise the first slice.
					if (Snsb.IsEmpty(Input.Data
							.were) &&
						!Wp.SkipWere)
					{
						Slices[0]
							.EditWere();
					}
					else if (!Wp.SkipYatta)
					{
						Slices[0]
							.EditCenter();
					}
					else
					{
						Slices[0]
							.Edit();
					}
				}
				return;
			}

			//click is on a pie slice
			//when the wheel is rotated the x,y mapping to seg has to include the wheel's current rotation
			var deg = XyToDeg(x, y);
			deg += CurrentRotation;
			// Brings the sum with CurrentRotation back within one turn before DegToSegment, since
			// spins accumulate past 360.
			while (deg < 0)
			{
				deg += 360;
			}
			while (deg > 359)
			{
				deg -= 360;
			}
			var seg = DegToSegment(deg);
			Debug.Assert(seg < Wp.Segs, "slice index out of range");
			if (Wp.OnPieClick != null)
			{
				Wp.OnPieClick(seg);
			}
			else
			{
				Slices[seg]
					.Edit();
			}
		}

		private void OnClear(jQueryEvent e)
		{
			// _clearing blocks repeat clicks during the ping and the 2-second spin. It is reset
			// only after ReWheel has started the rebuild.
			if (_clearing)
			{
				return;
			}
			_clearing = true;
			Yatta.UnYatta();
			Balloons.Clear();
			Dom.UnFocus();
			// After the ping, the slices are erased, the wheel makes one full turn over 2000 ms,
			// and then a new wheel is built.
			My.Ping(My.KyEraseFw,
				delegate
				{
					Input.EraseAll(this);
					SpinWheel(delegate
					{
						ReWheel();
						Memes.Reshow();
						_clearing = false;
					}, 360, 2000);
				});
		}

		private void OnSave(jQueryEvent e)
		{
			if (_saving)
			{
				return;
			}
			// _saving blocks repeat clicks. Without a logged-in user, a login prompt is shown and
			// the flag is reset at once; the prompt's OK button calls OnSave again after login.
			_saving = true;
			if (!Snsb.IsPxUser)
			{
				Dialog.Aw(
					Await.AsyncAw,
					jQuery.FromHtml("<div>Please log in to save and share wheels.</div>"),
					new PnxDialogOptions(
						"okFace",
						"Login",
						"cancelBtn",
						true,
						"okFn",
						(Action)delegate
						{
							PxUser.TryLogin(
								delegate
								{
									OnSave(e);
								}
								);
						}
						)
					);
				_saving = false;
				return;
			}
			Dom.UnFocus();
			new Await()
				.AddDl(
					delegate(Await aw)
					{
						Dialog.Aw(
							aw,
							jQuery.FromHtml("<div>" + SaveMsg + "</div>"),
							new PnxDialogOptions(
								"okFace",
								"cancel",
								"onClose",
								(Action)delegate
								{
									// For a logged-in user the flag is reset only when the dialog
									// closes.
									_saving = false;
								},
								DialogOption.Buttons,
								new List<Dictionary>
								{
									new Dictionary(
										"text",
										"save for me",
										"click",
										(jQueryEventHandler)OnSaveForMe
										),
									new Dictionary(
										"text",
										"save and share",
										"click",
										(jQueryEventHandler)OnSaveAndShare
										),
									new Dictionary("text", "copy text", "click", (jQueryEventHandler)OnTextCopy)
								}
								)
							);
					})
				.Commit();
		}

		private void OnSaveForMe(jQueryEvent e)
		{
			// Stores only after a successful login, with the spinner shown for the store step. The
			// final true marks this save as private, where OnSaveAndShare passes false.
			PxUser.TryLogin(
				delegate(bool success)
				{
					if (success)
					{
						new Await()
							.AddFn(Surface.Spinner, true)
							.AddDl(
								delegate(Await aw)
								{
									SqlThings.StoreIdTopicAw(
										aw,
										FwTopic,
										Input.Data,
										true
										);
								})
							.AddFn(Surface.Spinner, false)
							.Commit();
					}
				});
		}

		private void OnSaveAndShare(jQueryEvent e)
		{
			PxUser.TryLogin(
				delegate(bool success)
				{
					if (success)
					{
						new Await()
							.AddFn(Surface.Spinner, true)
							.AddDl(
								delegate(Await aw)
								{
									SqlThings.StoreIdTopicAw(
										aw,
										FwTopic,
										Input.Data,
										false
										);
								})
							.AddFn(Surface.Spinner, false)
							.Commit();
					}
				});
		}

		private void OnTextCopy(jQueryEvent e)
		{
			// The text is the were text, a blank line, the centre text, a blank line, then one
			// numbered line per segment, such as "1. text".
			var text = "";
			text += string.Format(
				"{0}\r\n\r\n",
				Input.Data.were
				);
			text += string.Format(
				"{0}\r\n\r\n",
				Input.Data.yatta
				);
			int i = 0;
			foreach (var spoke in Input.Data.segs)
			{
				text += string.Format(
					"{0}. {1}\r\n",
					++i,
					spoke
					);
			}

			// The textarea fills a box placed over the outer wrapper above the hider, with its
			// text selected. The close button removes the box and hides the hider again.
			Surface.Hider(true);
			var props = new Dictionary
			{
				{
					"position",
					"absolute"
					},
			{
				"top",
				FwOuterEl.GetOffset()
					.Top
				},
			{
				"left",
				FwOuterEl.GetOffset()
					.Left
				},
			{
				"width",
				FwOuterEl.GetWidth()
				},
			{
				"height",
				FwOuterEl.GetHeight()
				}
		};
			var bg = jQuery.FromHtml("<div/>")
				.AppendTo(Document.Body)
				.CSS(props);

			var tx = jQuery.FromHtml("<textarea class='OnTextCopy AboveHider'/>")
				.Value(text)
				.AppendTo(bg);
			tx.SelectRange(0);
			Closer.Btn(bg, delegate
			{
				bg.Remove();
				Surface.Hider(false);
			});
		}

		public void ReDrawSegAsync(string text, int seg)
		{
			Snsb.Defer(delegate
			{
				// Each segment waits seg times (800 / Segs - 30) ms. With 8 segments that is 70 ms
				// per step, so segment 3 starts at 210 ms.
				DrawTo(text, seg);
			}, seg * (800 / Wp.Segs - 30));
		}

		public int DegToSegment(double deg)
		{
			// Segments run opposite to the angle, except segment 0. With 8 segments, 100 degrees
			// gives 2.2, parsed to 2, then 8 - 2 = 6, while 10 degrees gives 0.
			var seg = Number.ParseInt(deg * Wp.Segs / 360);
			if (seg != 0)
			{
				seg = Wp.Segs - seg;
			}
			return seg;
		}

		public double SegmentToDeg(int seg)
		{
			// The same mapping reversed: segment 6 of 8 becomes 2, giving 90 degrees, then Rotated
			// is added and the result wrapped once.
			if (seg != 0)
			{
				seg = Wp.Segs - seg;
			}
			double deg = seg * 360 / Wp.Segs;
			deg += Rotated;
			if (deg >= 360)
			{
				deg -= 360;
			}
			else if (deg < 0)
			{
				deg += 360;
			}
			return deg;
		}

		//rad: WheelRad minus innerSpace
		public List<int> DegToXy(double deg, double rad)
		{
			// Rounds to whole pixels and returns a list holding x then y.
			var x = (int)Math.Round(rad * (Math.Cos(deg.ToRadians())));
			var y = (int)Math.Round(rad * (Math.Sin(deg.ToRadians())));
			return new List<int>(x, y);
		}

		public double XyToDeg(int x, int y)
		{
			double seg = 360d / Wp.Segs;
			// Adds half a slice, subtracts Rotated and wraps once, then snaps down to a multiple
			// of the slice angle. With 8 segments, Rotated 0 and an angle of 100: 122.5 / 45 =
			// 2.7, giving 2 and so 90 degrees.
			var deg = x.ToAngle(y) + seg / 2 - Rotated;
			if (deg >= 360)
			{
				deg -= 360;
			}
			else if (deg < 0)
			{
				deg += 360;
			}
			deg = Number.ParseInt(deg / seg) * seg;
			return deg;
		}

		[AlternateSignature]
		public void DrawCenter(string text) { DrawCenter(text, 0); }

		public void DrawCenter(string text, int fadeIn)
		{
			// Waits in 13 ms retries until jQuery UI is loaded, since the Position call below
			// needs it.
			if (!(bool)Script.Literal("!!window.jQuery.ui"))
			{
				Snsb.Defer(
					delegate { DrawCenter(text, fadeIn); }, 13
					);
				return;
			}
			// The centre box is 1.5 times InnerRadius on each side and replaces any earlier
			// #CenterText.
			var width = Wp.InnerRadius * 1.5;
			jQuery.Select("#CenterText")
				.Remove();
			var cp = jQuery.FromHtml("<div id='CenterText' title='click to start your wheel'/>")
				.CSS(new Dictionary("color", Style.textColor))
				.CSS(new Dictionary(
					"width",
					width,
					"height",
					width
					));
			var inner = jQuery.FromHtml(
				"<div class='CenterCenter' style='width:" + width +
				"px;height:" + width +
				"px'></div>");
			// The prompt, and the messages of a wheel whose centre the user never types (SkipYatta),
			// are inserted as HTML; user text only as plain text.
			if (text == null || text == Wp.ClickHere || Wp.SkipYatta)
			{
				inner.Html(text ?? Wp.ClickHere);
			}
			else
			{
				inner.Text(text);
			}
			var pos = (PositionObject)cp.Append(inner)
				.AppendTo("#FwOuter");
			// The tooltip is added only until the centre has been clicked once.
			if (!_innerClickDone)
			{
				ToolTips.AddTo(pos);
			}
			pos.Position(new PositionOptions(
				"of",
				"#FwOuter"));
			// Text.FitPx supplies the CSS for the inner div, from the positioned box and the
			// factor 1.25.
			pos.Find("div")
				.CSS(Text.FitPx(pos, 1.25));
			if (fadeIn > 0)
			{
				pos.Hide()
					.FadeIn(fadeIn);
			}
		}

		public void DrawWheel()
		{
			// Paints the white back disc, then one stroked and filled wedge per segment. The first
			// wedge starts half a slice past -InitialRotation; with 8 segments and no rotation the
			// wedges run 22.5 to 67.5, 67.5 to 112.5, and so on.
			DrawWhiteBack();

			var angle = 360d / Wp.Segs;
			var anglecur = angle / 2 - Wp.InitialRotation;
			_ctx.lineWidth = Style.lineWidth;
			_ctx.fillStyle = Style.grd;
			_ctx.strokeStyle = Style.lineColor;

			for (var i = anglecur; i < (360 + anglecur); i += angle)
			{
				_ctx.beginPath();
				_ctx.moveTo(Cx, Cy);
				_ctx.arc(Cx, Cy, Wp.Radius, i.ToRadians(), (i + angle).ToRadians());
				_ctx.lineTo(Cx, Cy);
				_ctx.stroke();
				_ctx.fill();
				_ctx.closePath();
			}
		}

		public void DrawWhiteBack()
		{
			// Draws on the back canvas a full white disc of the wheel's radius.
			var ctx = _canvasBack.getContext("2d");
			ctx.moveTo(Cx, Cy);
			ctx.beginPath();
			ctx.lineWidth = 0;
			ctx.fillStyle = "#fff";
			ctx.strokeStyle = "#fff";
			ctx.arc(Cx, Cy, Wp.Radius, 0, 2 * Math.PI);
			ctx.stroke();
			ctx.fill();
			ctx.closePath();
		}

		public void DrawInnerCircle()
		{
			_ctx.moveTo(Cx, Cy);
			_ctx.beginPath();
			// Script.Value falls back to lineWidth when innerCircleBorder has no value.
			_ctx.lineWidth = Script.Value<int>(Style.innerCircleBorder, Style.lineWidth);
			_ctx.fillStyle = Style.CenterBack;
			_ctx.strokeStyle = Style.lineColor;
			_ctx.arc(Cx, Cy, Wp.InnerRadius, 0, 2 * Math.PI);
			_ctx.stroke();
			_ctx.fill();
		}

		[AlternateSignature]
		public void DrawCursorByDeg(int deg) { DrawCursorByDeg(deg, null); }

		public void DrawCursorByDeg(int deg, string colorKey)
		{
			// The end is the start plus one slice angle, rounded. With 8 segments, -112 gives -67.
			DrawCursorSlice(deg, (int)Math.Round(deg + 360d / Wp.Segs), colorKey);
		}

		public void DrawCursorSlice(int degStart, int degEnd, string colorKey)
		{
			// The old cursor is removed by repainting the whole wheel. The wedge is then filled in
			// the colour held by the Style field named colorKey, or by the default key when
			// colorKey is null.
			EraseCursor();
			var cur = (string)Type.GetField(Style, colorKey ?? AppStyle.CursorColorKey);
			CursorIsShown = true;
			_cursorDegStart = degStart;
			_cursorDegEnd = degEnd;
			// The key is stored as given, so a null key picks the default colour again in
			// ReDrawCursor.
			_cursorColorKey = colorKey;
			_ctx.lineWidth = 1;
			_ctx.fillStyle = cur;
			_ctx.strokeStyle = "transparent";
			_ctx.beginPath();
			_ctx.moveTo(Cx, Cy);
			_ctx.arc(Cx, Cy, Wp.Radius, degStart.ToRadians(), degEnd.ToRadians());
			_ctx.fill();
			_ctx.closePath();
			// The centre circle is repainted over the wedge's inner part.
			DrawInnerCircle();
		}

		[AlternateSignature]
		public void DrawCursorBySeg(int seg) { DrawCursorBySeg(seg, null); }

		public void DrawCursorBySeg(int seg, string color)
		{
			DrawCursorByDeg(CursorSegToDeg(seg), color);
		}

		public int CursorSegToDeg(int seg)
		{
			var sliceAngle = 360d / Wp.Segs;
			// The last term evaluates to 90 whatever Rotated is. With 8 segments, segment 0 starts
			// at -112.5 degrees, rounded to -112.
			var deg = (seg * sliceAngle) - (sliceAngle / 2) - (int)(Rotated - (Rotated - 90));
			return (int)Math.Round(deg);
		}

		public void EraseCursor()
		{
			// Nothing is erased directly: the wedges and centre are painted over the cursor.
			DrawWheel();
			DrawInnerCircle();
			CursorIsShown = false;
		}

		//assume to wheel has been drawn since cursor was last drawn
		public void ReDrawCursor()
		{
			if (CursorIsShown)
			{
				DrawCursorSlice(_cursorDegStart, _cursorDegEnd, _cursorColorKey);
			}
		}

		public void DrawControls()
		{
			// Existing controls are removed first so a redraw does not duplicate them; a shown
			// save button stays shown.
			var saveShown = jQuery.Select("#SaveBtn").Is(":visible");
			jQuery.Select("#Choosers, #ClearBtn, #SaveBtn")
				.Remove();

			var colors = jQuery.FromHtml("<div id='Choosers'/>")
				.AppendTo("#FwOuter");
			// One swatch is added per theme, and clicking a swatch calls the Style method named by
			// that theme's key.
			foreach (var name in AppStyle.Themes)
			{
				jQuery.FromHtml("<div class='Swatch'/>")
					.AddClass(name.Key)
					.AppendTo(colors);
			}
			var j = 0;
			// The handler reads the theme name from the clicked swatch's data, so one handler
			// serves every swatch. j pairs the n-th swatch with the n-th theme, matching the order
			// of the first loop.
			jQueryEventHandler onColor = (jQueryEvent e) =>
				{
					Type.InvokeMethod(Style, (string)jQuery.FromElement(e.Target)
						.GetDataValue("styleName"));
					e.CancelEvent();
				};
			var swatchJq = jQuery.Select("#Choosers .Swatch");
			foreach (var name in AppStyle.Themes)
			{
				swatchJq.Eq(j++)
					.Data("styleName", name.Key)
					.On("click", onColor)
					.Attribute("title", AppStyle.Themes[name.Key]["title"] + " Theme")
					.CSS("background", (string)AppStyle.Themes[name.Key]["background"]);
			}
			jQuery.FromHtml("<button id='ClearBtn'>erase</button>")
				.AppendTo("#FwOuter")
				.Click(OnClear);
			// The save button becomes a copy-text button when offline or when the user is ignored
			// for saving.
			if (!Project.Config.Offline && !Main.IgnoreUserWhenSaving)
			{
				jQuery.FromHtml("<button id='SaveBtn'>save / share</button>")
					.AppendTo("#FwOuter")
					.Click(OnSave);
			}
			else
			{
				jQuery.FromHtml("<button id='SaveBtn'>copy text</button>")
					.AppendTo("#FwOuter")
					.Click(OnTextCopy);
			}
			if (saveShown)
			{
				jQuery.Select("#SaveBtn").Show();
			}
			ToolTips.AddTo(jQuery.Select("div.Swatch"));
		}

		public void ClearCanvas()
		{
			// The identity transform is set for the clear, so clearRect covers the whole canvas
			// whatever transform is active. restore then puts the transform back.
			_ctx.save();
			_ctx.setTransform(1, 0, 0, 1, 0, 0);
			_ctx.clearRect(0, 0, _ctx.canvas.width, _ctx.canvas.height);
			_ctx.restore();
		}

		public void SpinWheel(Action complete, double deg, int duration)
		{
			// The animation runs from the previous total to the new one. Two 360-degree spins
			// leave CurrentRotation at 720, which OnClick folds back into one turn.
			var current = CurrentRotation;
			CurrentRotation = current + deg;
			FwEl.ARotate(
				CurrentRotation,
				new Dictionary(
					"duration",
					duration,
					"complete",
					complete,
					"easing",
					"easeOutSine"),
				current);
		}

		public static void AfterWheel(Action fn)
		{
			// The condition holds only once a wheel exists and has finished building, including
			// any injected text.
			Snsb.WaitOn(fn, delegate { return Instance != null && Instance.WheelComplete; });
		}

		public void FillTestData()
		{
			// Segment texts stop at the "-" entry, so at most four segments get sample text.
			Slices[0]
				.DrawWere(_txts[0]);
			DrawCenter(_txts[1]);
			for (var i = 0; i < Wp.Segs; ++i)
			{
				if (_txts[i + 2] == "-")
				{
					return;
				}
				DrawTo(_txts[i + 2], i);
			}
		}
	}
}
