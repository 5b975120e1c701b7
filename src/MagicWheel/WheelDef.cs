/*
 * Base wheel definition that holds layout sizes, stage prompts, examples, flags and optional stage
 * callbacks. Subclasses overwrite the defaults in their constructors and then call Overrides.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using jQueryApi;
using ZendeNex;

namespace MagicWheel {
  public class WheelDef {
    /// <summary>
    /// A one-time spoke count that the next Overrides call uses and then resets to 0.
    /// </summary>
    public static int InjectNewSpokes = 0;

    public bool DidYatta;

    public bool DoFireworks;

    public Await Events;

    public int MaxSegs;

    public int MinSegs;

    public int Radius;

    public bool SkipWere;

    public bool SkipYatta;

    public Action OnCenterClick, OnWereClick, OnBlur, OnCenter, OnCenterEnd, OnPie, OnPieEnd, OnReload, OnReWheel, OnWere, OnWereEnd, OnWheelFinish, OnWheelStart, OnYatta, OnYattaEnd;

    public string ClickHere = "Click here to start";

    public Dictionary<string,string> Examples = new Dictionary();

    public int InitialRotation = 90;

    public int InnerRadius = 80;

    public int Pad = 8;

    public Dictionary<string, string> Prompts = new Dictionary();

    public int PxMax = 52;

    public int Segs = 12;

    public int SlicePadding = 6;

    public int Square = 700;

    public List<int> YattaDim = new List<int>();

    public int YattaDuration = 136000;

    public double YattaStopDeg = 360;

    public Action<int> OnHeartClick, OnPieClick;

    public WheelDef() {
      // Uses the field defaults of 700 and 8, giving 342. This runs before a subclass constructor
      // assigns Square or Pad, so later changes to those leave Radius as it is.
      Radius = Square / 2 - Pad;
    }

    public void Overrides() {
      // Only a positive value replaces Segs, and the value is cleared in every case.
      if (InjectNewSpokes > 0) Segs = InjectNewSpokes;
      InjectNewSpokes = 0;
    }
  }
}
