/*
 * Sets up a four-spoke healing wheel with a 140-pixel inner radius, prompts and example answers
 * for each stage, and no fireworks. When the yatta spin ends, DoOnYattaEnd shows the timer view
 * and, 68 seconds later, triggers the wheel-finish event. The first time in a browser session an
 * explanatory dialog comes first, and that step runs from its OK button.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using jQueryApi;
using ZendeNex;

namespace MagicWheel {
  public class HopoWheel :WheelDef {
    /// <summary>
    /// Session-storage key that records the timer dialog has been shown.
    /// </summary>
    private const string SeenHopoTimerMsg = "Wheel-SeenHopoTmrMsg";

    /// <summary>
    /// Keeps ShowTimes from being added more than once by this instance.
    /// </summary>
    private bool _timesShowing;

    public HopoWheel() {
      Pad = 8;
      Square = 700;
      InnerRadius = 140;
      Segs = 4;
      PxMax = 52;
      YattaDuration = 136000;
      // The yatta spin stops after 540 degrees, one and a half turns.
      YattaStopDeg = 540;
      // Lists spokes 0, 1 and 3; spoke 2 is the only one of the four left out.
      YattaDim = new List<int>(0, 1, 3);
      OnYattaEnd = DoOnYattaEnd;
      DoFireworks = false;
      ClickHere = "Click here to heal";
      Prompts = new Dictionary(new object[] {
        "were", "What do you want to heal or change? Tell it like it is.",
        "yatta", "All Better. Envision the problem fully resolved. How does it feel?",
        "first", "(\"I'm sorry.\") Find the part of you that resembles this problem, and give it room to breathe.",
        "second", "(\"Please forgive me.\") Ask forgivness for the things you have thought and done that have allowed things to remain unresolved.",
        "third", "(\"I love you!\") What do you deeply love when you envision the situation with the best possible outcome?",
        "fourth", "(\"Thank you!\") Take an opportunity to express your gratitude for the things that must line up to allow the best possible outcome to exist."
      });
      Examples = new Dictionary(new object[] {
        "were", "I wish Jordan would stop throwing tantrums!",
        "yatta", "Jordan will ask clearly and nicely when he needs something I can give him and I will feel inspired to help him.",
        "first", "I'm sorry I can feel frustrated and wanting to screem and stomp my feet so easily when things don't go my way.",
        "second", "Please forgive me Jordan. I love feeling how I can get what I want by attracting it to me. I forgive myself for having trantrums inside me.",
        "third", "I love you Jordan, and I love how wonderful you can be, and I love myself and who I am at my best so much!",
        "fourth", "Thank you for reminding me to be the confident and amazing attractor and master of my universe that I am!"
      });
      Overrides();
    }

    public void DoOnYattaEnd() {
      var fn = (jQueryEventHandler)delegate {
        if (!_timesShowing) new ShowTimes().Add();
        _timesShowing = true;
        // 68000 ms is the 68 seconds named in the dialog text.
        Snsb.Defer(delegate {
          jQuery.Document.Trigger(Yatta.WheelFinishEv);
        }, 68000);
      };
      // Shows the dialog once per session; later calls run fn at once with a null event.
      if (!Storage.GetSession(HopoWheel.SeenHopoTimerMsg)) {
        Storage.SetSession(HopoWheel.SeenHopoTimerMsg, true);
        Dialog.Aw(Await.AsyncAw, jQuery.FromHtml("<div>The two <b>most important</b> aspects of your change will now clearly appear with a timer between them. Read these over to yourself, feeling every nuance of what they say, until <b>68</b> seconds have elapsed and the timer turns <b>green</b>.</div>"), new PnxDialogOptions("okFn", fn));
      } else fn(null);
    }
  }
}
