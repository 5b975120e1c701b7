using System.Html;
using jQueryApi;
using MagicWheel;
using ZendeNex;

namespace TuneUp {
	/// <summary>
	/// The tune-up widget above the page's wheel. Without a session it offers to start one;
	/// otherwise it shows the current step and, on that step's page, runs it.
	/// </summary>
	public class TuWidget {
		const string Css = @"
#TuWidget {
    position: relative;
    margin: 12px 0;
    padding-bottom: 8px;
    overflow: hidden;
}
#TuWidget .goldText {
    padding: 6px 10px;
    margin-bottom: 8px;
    color: white;
    background-color: #c9a227;
}
#TuWidget .stepNum:after {
    content: ')';
    padding: 0 5px 0 2px;
}
#TuWidget .tuTime {
    padding-left: 12px;
    font-size: .8em;
}
#TuWidget #TuDetailsBtn, #TuWidget .rightBox, #TuNextBtn {
    float: right;
}
#TuWidget .rightBox {
    margin: 0 0 8px 12px;
}
";
		public static TuWidget Instance;
		public TuData Data = new TuData();
		public jQueryObject Outer;
		public jQueryObject GoldText;
		jQueryObject _time;
		jQueryObject _next;
		// The step this page runs: only its own wheel's or cloud's finish marks it done.
		TuStep _step;

		public TuWidget() {
			Instance = this;
			PrefixFree.AddStyleOnce(typeof(TuWidget).FullName, Css);
			Outer = jQuery.FromHtml("<div id='TuWidget' class='widget'/>").InsertBefore(Wheel.DocumentAnchor);
			jQuery.Document.On(TuData.StartEv, e => Storage.SetSession(TuData.StorageKey, Data.topic));
			string topic = (string)Storage.GetSession(TuData.StorageKey, true);
			if(string.IsNullOrEmpty(topic)) {
				Show();
				return;
			}
			// The step is known only after the load, so this widget starts every wheel while a
			// session runs.
			Main.DontLoadWheel = true;
			new Await().AddAw(aw => TuData.LoadAw(aw, topic)).AddDx(aw => {
				Data = (TuData)aw.Result;
				// An absent topic loads as an empty TuData.
				if(Data.steps.Count == 0) Data = TuData.TestData();
				TuData.MergeNewData(Data);
				Show();
				StartStep();
			}).Commit();
		}

		void Show() {
			Outer.Empty();
			if(!Data.started) {
				jQuery.FromHtml("<button id='TuStartBtn'>start a tune-up session</button>").AppendTo(Outer)
					.On("click", e => {
						Data = TuData.TestData();
						Data.Start();
					});
				return;
			}
			TuStep step = Data.CurrentStep;
			GoldText = jQuery.FromHtml("<div class='goldText'/>").AppendTo(Outer).Html(string.Format(
				"<span class='stepNum'>{0}</span><span class='stepName'>{1}</span><span class='tuTime'/><button id='TuDetailsBtn'>details</button>",
				step.finalStep ? "♥" : (Data.step + 1).ToString(), step.name));
			jQuery.Select("#TuDetailsBtn", GoldText).On("click", e => new TuDetailEditor(this));
			_time = jQuery.Select(".tuTime", GoldText);
			Box("rightBox", step.rightBox);
			Box("instructions", step.text);
			Box("quotation", step.quote);
			Box("quoteBy", step.quoteBy);
			Box("bottomBox", step.bottomBox);
			_next = jQuery.FromHtml("<button id='TuNextBtn'>next</button>").AppendTo(Outer).On("click", e => Data.Next());
			if(!step.isDone) _next.Hide();
			ElapsedTime();
			Window.SetInterval(ElapsedTime, 1000);
		}

		void Box(string cls, string html) {
			if(html != null) jQuery.FromHtml("<div class='" + cls + "'/>").Html(html).AppendTo(Outer);
		}

		void StartStep() {
			TuStep step = Data.CurrentStep;
			if(!Data.started || !Data.IsStepPage) {
				Wheel.StartWheel(null);
				return;
			}
			_step = step;
			step.visitCount++;
			// A revisit keeps the first start, so the elapsed time survives a reload.
			if(!step.isStarted) step.startTime = new Date().GetTime();
			step.isStarted = true;
			// Reaching the final step finishes the session.
			if(step.finalStep) Data.Finished();
			Data.Save();
			if(step.isDone) _next.Show();
			// A noWheel step loads no wheel; its nextAction, if any, runs the step.
			if(step.noWheel) {
				if(step.nextAction != null) {
					int dot = step.nextAction.LastIndexOf('.');
					System.Type.GetType(step.nextAction.Substring(0, dot)).GetMethod(step.nextAction.Substring(dot + 1))
						.Invoke(null, new object[] {this});
				}
				return;
			}
			if(step.spokes > 0) WheelDef.InjectNewSpokes = step.spokes;
			FwData wheel = step.savedWheel;
			if(step.hideSegSelect) {
				if(wheel == null) wheel = new FwData().SetSegs(step.spokes);
				wheel.hideSegSelect = true;
			}
			if(step.hideSpokes) PrefixFree.AddStyleOnce("TuHideSpokes", ".SegmentNum { display: none; }");
			jQuery.Document.On(Input.InputChangeEv, e => Data.Save());
			jQuery.Document.On(Yatta.WheelFinishEv, e => StepDone());
			Wheel.StartWheel(wheel);
		}

		public static void VisionCloudStep(TuWidget widget) {
			new GridCloud();
			GridCloud.PopEdit(widget, null);
		}

		/// <summary>
		/// A finish after Next or a jump belongs to no current step, and a done step's replayed
		/// finish (a reload) keeps its stop time; a skipped step that is finished counts as done.
		/// </summary>
		public void StepDone() {
			TuStep step = Data.CurrentStep;
			if(step != _step || step.isDone && !step.isSkipped) return;
			step.isDone = true;
			step.isSkipped = false;
			step.stopTime = new Date().GetTime();
			Data.Save();
			_next.Show();
		}

		/// <summary>
		/// Shows "m:ss of est a–b min" for the current step, up to its stop when done.
		/// </summary>
		public void ElapsedTime() {
			TuStep step = Data.CurrentStep;
			if(Data.noTimes || step.startTime == 0) {
				_time.Hide();
				return;
			}
			int s = ((step.isDone && step.stopTime != 0 ? step.stopTime : new Date().GetTime()) - step.startTime) / 1000;
			string text = s / 60 + ":" + (s % 60).ToString("00");
			if(step.estTime != null) text += string.Format(" of est {0}–{1} min", step.estTime[0] / 60000.0, step.estTime[1] / 60000.0);
			_time.Text(text).Show();
		}

		public void Go(TuStep step) {
			Data.step = Data.steps.IndexOf(step);
			Data.Save();
			BrowserUser.Relink("/" + Data.PageUrl, Window.Top);
		}

		public void Quit() {
			Outer.Remove();
			new Await().AddAw(Data.ClearAw).AddFn(BrowserUser.ReloadPage, Window.Top).Commit();
		}
	}
}
