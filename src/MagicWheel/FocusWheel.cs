/*
 * Sets up a twelve-spoke wheel with an 80-pixel inner radius, a 700-pixel square, 3-pixel slice
 * padding and fireworks, and supplies the center and spoke prompts keyed by stage name.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using jQueryApi;
using ZendeNex;

namespace MagicWheel {
  public class FocusWheel :WheelDef {
    public FocusWheel() {
      Pad = 8;
      Square = 700;
      InnerRadius = 80;
      Segs = 12;
      PxMax = 52;
      SlicePadding = 3;
      YattaDuration = 136000;
      YattaStopDeg = 360;
      DoFireworks = true;
      ClickHere = "Click here to start";
      Prompts = new Dictionary(new object[] {
        "were", "What are you noticing right now that you want to change?",
        "yatta", "Where do you want to be right now on this subject?",
        "first", "What is something that is positive, general, and you know is true about where you are on this subject right now?",
        "second", "What else is true and you do not hesitate at all to say it?",
        "third", "What else is true?",
        "fourth", "What else is true?"
      });
      // Called last, so a pending count in WheelDef.InjectNewSpokes replaces the Segs value of 12
      // set above.
      Overrides();
    }
  }
}
