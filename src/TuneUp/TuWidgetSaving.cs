/*
 * Holds a tune-up session: the ordered steps, the index of the current step and the session flags,
 * stored as a topic through SqlStorage. Start resets the index and calls Next, which marks the
 * current step, moves on, saves, fires NextEv and relinks the top window to the new step's page.
 * Leaving the final step instead clears the stored session and reloads. Finished marks the session
 * done and fires DoneEv. The step list comes from a script object literal, reshaped with page
 * slugs on WordPress pages, and MergeNewData copies its content onto steps loaded from storage.
 */
using System;
using System.Collections.Generic;
using System.Html;
using MagicWheel;
using ZendeNex;
using ZendeNex.MachineContainer;
using jQueryApi;

namespace TuneUp {
	public sealed class TuData {
		public const string StorageKey = "PnxTuneUp";
		/// <summary>
		/// Fired on the document; TuDetailEditor closes itself on NextEv and DoneEv.
		/// </summary>
		public const string StartEv = "TuDataStartEv";
		public const string NextEv = "TuDataNextEv";
		public const string DoneEv = "TuDataDoneEv";
		public const string TuDataTopic = "/Pnx/Tools/TuData";
		public bool done = false;
		public SavedGrid grid;
		public bool isModified = false;
		public bool noTimes = false;
		public bool started = false;
		public int step;
		public string topic;
		public BrowserType browserId = SqlStorage.BrowserId;
		public List<TuStep> steps = new List<TuStep>();

		/// <summary>
		/// These overloads let script callers use Start(), Next(), Finished() and Save()
		/// without an event argument.
		/// </summary>
		[AlternateSignature]
		public void Start() { Start(null); }

		[AlternateSignature]
		public void Next() { Next(null); }

		[AlternateSignature]
		public void Finished() { Finished(null); }

		[AlternateSignature]
		public void Save() { Save(null); }

		public int Count {
			get { return steps.Count; }
		}

		/// <summary>
		/// One less than the step count and never below zero: 5 steps give 4, and no steps give 0.
		/// </summary>
		public int Steps {
			get { return Math.Max(steps.Count - 1, 0); }
		}

		public TuStep CurrentStep {
			get {
				// At index -1 each read builds a fresh placeholder, so marks that Next sets on it
				// are not kept; a null entry also yields a placeholder.
				TuStep result = step >= 0 ? steps[step] : null;
				if(result == null) {
					result = new TuStep("", "", 0, "");
				}
				return result;
			}
		}

		public TuStep NextStep {
			get {
				// Reads the entry after the current one, so at index -1 it is the first step; a
				// null entry yields the same kind of placeholder.
				TuStep result = step >= 0 ? steps[step + 1] : null;
				if(result == null) {
					result = new TuStep("", "", 0, "");
				}
				return result;
			}
		}

		public bool IsStepDone {
			get { return CurrentStep.isDone; }
		}

		public bool IsStepPage {
			get {
				string pageUrl = PageUrl;
				// Specifically for the home screen
				if(string.IsNullOrEmpty(pageUrl) && Window.Top.Location.Pathname == "/") {
					return true;
				}
				return !string.IsNullOrEmpty(pageUrl) && Window.Top.Location.Href.IndexOf(pageUrl) >= 0;
			}
		}
		public string PageUrl {
			// Only the exact slug index maps to the site root; the full name index.html is kept as
			// it is.
			get { return CurrentStep.pageUrl == "index" ? "" : CurrentStep.pageUrl; }
		}

		public void Start(jQueryEvent e) {
			started = true;
			// StartEv fires before the index is reset and Next runs, so listeners see the old
			// index.
			jQuery.Document.Trigger(StartEv);
			step = -1;
			Next();
		}

		/// <summary>
		/// Marks an unfinished current step as skipped and done, then moves to the first step not
		/// done. Once the session is done, a skipped step also stops the scan; the final step always
		/// does. For done, skipped, not-done steps this gives index 2 before finishing and 1 after.
		/// </summary>
		public void Next(jQueryEvent e) {
			var oldStep = CurrentStep;
			if(!CurrentStep.isDone) {
				CurrentStep.isSkipped = true;
				CurrentStep.isDone = true;
			}
			step = 0;
			foreach(var thisStep in steps) {
				// Without parentheses, && binds tighter than ||, which groups done with isSkipped.
				if(!thisStep.isDone || done && thisStep.isSkipped || thisStep.finalStep) break;
				step++;
			}
			// oldStep is captured before the rescan, so this choice depends on the step being
			// left, not the one found.
			if(oldStep.finalStep) {
				// ClearAw and then the top-window reload are queued in that order on one Await.
				new Await().AddAw(ClearAw).AddFn(BrowserUser.ReloadPage, Window.Top).Commit();
			}
			else {
				// Saving before NextEv and the relink stores the new index before listeners run
				// and the page changes.
				Save();
				jQuery.Document.Trigger(NextEv);
				// A root slash is added to PageUrl: hooponopono.html gives /hooponopono.html, and
				// the home step gives /.
				string url = "/"+PageUrl;
				Snsb.Defer(() => BrowserUser.Relink(url, Window.Top));
			}
		}

		public void Finished(jQueryEvent e) {
			done = true;
			// The current step ends up done and not skipped, and with done set, later scans in
			// Next stop at skipped steps.
			CurrentStep.isDone = true;
			CurrentStep.isSkipped = false;
			jQuery.Document.Trigger(DoneEv);
		}

		public void ClearAw(Await awp) {
			// Removes the session storage key and then the topic; when no topic is set, aw.Done is
			// called directly instead.
			new Await().AddDl(aw => {
				Storage.RemoveSession(StorageKey);
				if(!string.IsNullOrEmpty(topic)) SqlStorage.RemoveTopicAw(aw, topic, true);
				else aw.Done();
			}).Commit(awp);
		}

		public void Save(jQueryEvent e) {
			// Every call marks the data as modified, even when no topic is set and nothing is
			// stored.
			isModified = true;
			if(IsStepPage) {
				// The wheel is captured only on the step's own page, after the step has started
				// and some input is filled (a wheel still waiting to draw has no slices yet).
				if(CurrentStep.isStarted && Wheel.Instance != null && Input.First != null && Input.First.IsAnyFilled) CurrentStep.savedWheel = Input.Data;
			}
			// Keeps the previous grid when GridCloud has none.
			grid = GridCloud.TheGrid ?? grid;
			browserId = SqlStorage.BrowserId;
			if(!string.IsNullOrEmpty(topic)) SqlStorage.SaveTopic(topic, this, true);
		}

		public static void LoadAw(Await awp, string topic) {
			SqlStorage.LoadTopicAw(awp, topic, typeof(TuData), true);
		}


		/// <summary>
		/// Returns the saved wheel of the first step with that exact name, or null when no name
		/// matches or no wheel was saved.
		/// </summary>
		public FwData WheelFromStep(string name) {
			foreach(var thisStep in steps) {
				if(thisStep.name == name) return thisStep.savedWheel;
			}
			return null;
		}

		/// <summary>
		/// Built once, from a script object literal; the parentheses make the braces an expression,
		/// and Rx.ReCast turns the result into TuData with its topic and a step index of -1.
		/// </summary>
		static readonly TuData StepDefinitions = (TuData)Rx.ReCast(Script.Eval(@"
({
	'steps': [
		{
			'name': 'create your vision cloud',
			'pageUrl': 'appreciation.html',
			'text': 'Click on the (+) button to add 5 or more words or phrases to your vision cloud. Press enter after typing in each item. <b>Watching these items will super-charge materializng them in your life.</b> Stay general in your statements. Each item should represent how you want to feel more than specific details.',
            'quote': 'Within 17 seconds of focusing on something, a matching vibration becomes activated. And now, as that focus becomes stronger and the vibration becomes clearer, the Law of Attraction will bring to you more thoughts that match. At this point, the vibration will not have much attraction power, but if you maintain your focus longer, the power of the vibration will become further-reaching. And if you manage to stay purely focused upon any thought for as little as 68 seconds, the vibration is powerful enough that its manifestation begins.',
            'quoteBy': 'Abraham',
            'rightBox': '<img src=""nsb/fw/images/MonkeyGrid.jpg"" width=180 height=180>',
			'spokes': 0,
            'estTime': [120000, 180000],
			'nextAction': 'TuneUp.TuWidget.VisionCloudStep',
			'noMeme': true,
			'noWheel': true
		},
		{
			'name': 'appreciation - the golden goose that gives',
			'pageUrl': 'appreciation.html',
			'text': 'Pick a subject and appreciate 5 things about it to center and elevate yourself. Be playful and have fun!',
            'memes': ['10172615_585627414869938_3985052533336799480_n.jpg','10356707_617986474967365_8244949174975284642_n.png','10367181_593953800703966_8872553797545755441_n.jpg','10440828_599876030111743_7916819790662655335_n.jpg','10449489_634498493316163_8406649423381312326_n.jpg','10494763_610979245668088_2855066307607564251_n.jpg'],
            'rightBox': '<blockquote>At the age of 18 I made up my mind to never have another bad day in my life. I dove into an endless sea of gratitude from which I\'ve never emerged.</blockquote><cite>Patch Adams</cite>',
            'bottomBox': 'Appreciation is:<ul><li>the art of allowing our connection to all that is good</li><li>allowing us to be grateful for the miracle we are</li><li>positive and life enhancing</li><li>healing</li><li>releasing resistance</li></ul>',
			'spokes': 5,
            'estTime': [120000, 300000],
			'hideSpokes': true,
			'hideSegSelect': true
		},
		{
			'name': 'clear out the cobwebs using ho\'oponopono',
			'pageUrl': 'hooponopono.html',
			'text': 'True yourself up to be more authentic by doing a ho\'oponopono wheel on what bothers you most at the moment. Heal yourself or anyone you are aware of. <em>There are no limits to what you can heal except what you can hold in your heart.</em>',
            'rightBox': '<blockquote>After a few months, patients that had to be shackled were being allowed to walk freely.</blockquote><cite><a target=""_blank"" href=""http://www.wanttoknow.info/070701imsorryiloveyoujoevitale"">Dr. Len</a></cite>',
			'spokes': 0,
            'estTime': [240000, 300000],
		},
		{
			'name': 'find your true yes right now',
			'pageUrl': 'yes-wheel.html',
			'text': 'Let\'s find your true yes for what to do next. Your true yes is the thing out of all the things you can do right now that feels most exciting to you. It is the thing you can do that will be the most productive in your life because the emotion of excitement is your higher consciousnes communicating to you the best thing you can do next.',
            'rightBox': '<blockquote>A yes is a yes<br>&nbsp; And a no is a no<br>And a yes is the yes<br>&nbsp; That will get you to go</blockquote><cite>Sam Fennel</cite>',
            'quote': 'It\'s the excitement in the simple things that tells you what simple things are actually connected to the bigger things that excite you. And will actually get you there in what may seem to be a round about manner, but by following the excitement is actually the shortest, fastest, straightest path.',
            'quoteBy': 'Bashar',
			'spokes': 5,
            'estTime': [150000, 240000],
			'hideSpokes': true
		},
		{
			'name': 'your play elevator has arrived at your floor',
			'pageUrl': 'index.html',
			'text': '<h2>Have an amazing day!</h2>',
            'rightBox': '<img src=""nsb/fw/images/Final1.jpg"" width=180 height=180>',
			'spokes': 0,
            'noMeme': true,
			'finalStep': true,
			'noWheel': true
		}
	],
    'topic': '/PnxTools/QuickElevator',
	'started': false,
	'step': -1
})
"
			.Trim()), typeof(TuData));
		/// <summary>
		/// Overrides pageUrl by position: entry i extends step i, so this list needs at least as
		/// many entries as StepDefinitions.steps (5 each here).
		/// </summary>
		static readonly TuData PageUrls = (TuData)Rx.ReCast(Script.Eval(@"
({
	'steps': [
		{
			'pageUrl': 'appreciation',
		},
		{
			'pageUrl': 'appreciation',
		},
		{
			'pageUrl': 'hooponopono',
		},
		{
			'pageUrl': 'yes-wheel',
		},
		{
			'pageUrl': 'index',
		}
	]
})
"
			.Trim()), typeof(TuData));

		/// <summary>
		/// Returns the shared StepDefinitions object itself, so the WordPress slugs and Save change
		/// the definitions that MergeNewData later uses.
		/// </summary>
		static public TuData TestData() {
			Inform.Debug("Loading tuneup test data");
			var result = StepDefinitions;
			// The pnxWordpress class on the html element selects the slug page names.
			if(jQuery.Select("html").Is(".pnxWordpress")) {
				var pages = PageUrls;
				for(int i = 0; i < result.steps.Count; i++) jQuery.Extend(result.steps[i], pages.steps[i]);
			}
			// Saves under the definitions' topic, so the session is stored before it is returned.
			result.Save();
			return result;
		}
		public static void MergeNewData(TuData tu) {
			// Each definition is copied onto the first saved step with the same name; saved steps
			// with no matching definition are kept, and definitions with no saved match are not
			// added.
			foreach(var newStep in StepDefinitions.steps) {
				foreach(var savedStep in tu.steps) {
					if(newStep.name == savedStep.name) {
						jQuery.Extend(savedStep, newStep);
						break;
					}
				}
			}
		}
	}


	public sealed class TuStep {
		public string bottomBox;
		public int[] estTime;
		public bool finalStep;
		public SavedGrid grid;
		public bool hideSpokes;
		public bool hideSegSelect;
		public bool isDone;
		public bool isSkipped;
		public bool isStarted;
		public List<string> memes;
		public string name;
		public string nextAction;
		public bool noMeme;
		public bool noWheel;
		public string pageUrl;
		public string quote;
		public string quoteBy;
		public string rightBox;
		public FwData savedWheel;
		public int spokes;
		public int startTime;
		public int stopTime;
		public string text;
		public int visitCount;
		public double version = 1;

		public TuStep(string pageUrl, string name, int spokes, string text) {
			this.name = name;
			this.pageUrl = pageUrl;
			this.text = text;
			this.spokes = spokes;
			// Any step with spokes gets hidden spokes by default.
			if(spokes > 0) hideSpokes = true;
		}

		public TuStep Set(string key, object value) {
			Type.SetField(this, key, value);
			return this;
		}

	}
}
