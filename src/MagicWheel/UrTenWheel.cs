/*
 * Sets up a ten-spoke gratitude wheel whose spoke count can be changed from 3 to 14. A center
 * click records whether the first slice is all filled, sets the center text to a single space and
 * opens the center for editing. After the spoke count changes, editing moves on to the next entry.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using jQueryApi;
using ZendeNex;

namespace MagicWheel {
  public class UrTenWheel :WheelDef {
    private bool _listDone;

    public UrTenWheel() {
      Pad = 8;
      Square = 700;
      InnerRadius = 90;
      Segs = 10;
      MinSegs = 3;
      MaxSegs = 14;
      SlicePadding = 4;
      PxMax = 52;
      YattaDuration = 136000;
      YattaStopDeg = 360;
      DoFireworks = true;
      ClickHere = "Click to express gratitude now";
      OnCenterClick = DoOnCenterClick;
      OnReWheel = DoOnReWheel;
      Prompts = new Dictionary(new object[] {
        "were", "",
        "yatta", "What is the subject of your grattitude? Is it a person place thing or emotion? To be unlimited simply type \"love\".",
        "first", "What are you grateful for?",
        "second", "What else are you grateful for?",
        "third", "What else are you grateful for?",
        "fourth", "What else are you grateful for?"
      });
      Overrides();
    }

    public void DoOnCenterClick() {
      _listDone = Wheel.Instance.Slices[0].IsAllFilled;
      Input.Data.were = " ";
      Wheel.Instance.Slices[0].EditCenter();
    }

    public void DoOnReWheel() {
      // Deferred rather than called directly, so EditNext runs after the current call returns.
      Snsb.Defer(Input.EditNext);
    }
  }
}
