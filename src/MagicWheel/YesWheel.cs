/*
 * Drives a wheel that ranks the spoke entries by excitement. The user first fills the spokes; a
 * center click then starts the ranking. Each heart click moves the chosen entry into the next
 * ranked position, counted by _currentSequence. When one spoke is left, the result is marked
 * finalized, saved, and a yatta spin shows the closing message. Reopening finalized data
 * highlights the ranked spokes and finishes again, once per instance.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using jQueryApi;
using ZendeNex;

namespace MagicWheel {
  public class YesWheel :WheelDef {
    private int _currentSequence;
    private bool _listDone;
    private bool _reloaded;
    private int _seg;

    public YesWheel() {
      Pad = 8;
      Square = 700;
      InnerRadius = 140;
      InitialRotation = 90;
      Segs = 5;
      MinSegs = 3;
      MaxSegs = 10;
      PxMax = 52;
      SlicePadding = 6;
      YattaDuration = 136000;
      YattaStopDeg = 360;
      YattaDim = new List<int>(1, 2, 3, 4, 5, 6, 7, 8, 9, 10);
      // Both the were and yatta stages are skipped; the callbacks below set the center text.
      SkipWere = true;
      SkipYatta = true;
      DoFireworks = false;
      ClickHere = "Click here to find your HIGHEST YES";
      OnCenterClick = DoOnCenterClick;
      OnReload = DoOnReload;
      OnYatta = DoOnYatta;
      OnReWheel = DoOnReWheel;
      OnBlur = DoOnBlur;
      OnHeartClick = DoOnHeartClick;
      OnPieClick = DoOnPieClick;
      Prompts = new Dictionary(new object[] {
        "were", "",
        "yatta", "",
        "first", "What sounds or feels really exciting to do right now? Don't be shy. What do you really want to do that you can do right now?\r\nThink only of what you can and want to do, not what you think you should do.",
        "second", "What is another thing you can do right now?"
      });
      Overrides();
    }

    public void DoOnCenterClick() {
      _listDone = Wheel.Instance.Slices[0].IsAllFilled;
      Input.Data.were = " ";
      // While spokes are still empty, the center is blanked and the first slice opened for
      // editing; once every spoke is filled, the ranking starts.
      if (!_listDone) {
        Input.Data.yatta = " ";
        Wheel.Instance.DrawCenter(Input.Data.yatta);
        Wheel.Instance.Slices[0].Edit();
      } else DoOnYatta();
    }

    #region hopIn ... w8 for it - the heart
    public void DoOnHeartClick(int seg) {
      Wheel.Instance.CursorIsShown = false;
      // Keeps the position now being filled, for the highlight after the redraw.
      _seg = _currentSequence;

      // Entries already ranked sit before _currentSequence and cannot be picked again.
      if (seg < _seg) return;

      var list = Input.Data.segs;
      // Moves the clicked entry into the next ranked slot and shifts the ones between down. For
      // example, with _currentSequence 1, clicking seg 3 in [a,b,c,d,e] gives [a,d,b,c,e] and
      // _currentSequence 2.
      var saved = list[seg];
      list.RemoveAt(seg);
      list.Insert(_currentSequence++, saved);

      Wheel.Instance.RedrawWheel(delegate () {
        Wheel.Instance.Balloons.Hilite(_seg);
        Input.Data.yatta = @"Now click the next brightest thing. <br><font size='-1'>(click here to restart)</font>";
        Wheel.Instance.DrawCenter(Input.Data.yatta);
        // Finishes when only the last spoke is unranked; with five spokes that comes after four
        // clicks.
        if (_currentSequence + 1 == Segs) {
          Wheel.Instance.EraseCursor();
          DoOnFinish();
        } else Snsb.Defer(delegate {
           // Otherwise, after 50 ms, draws the done-colored cursor from spoke 0's angle to the
           // angle of the next position to fill.
           Wheel.Instance.DrawCursorSlice(Wheel.Instance.CursorSegToDeg(0), Wheel.Instance.CursorSegToDeg(_currentSequence), AppStyle.DoneColorKey);
          }, 50);
      });
    }

    public void DoOnPieClick(int seg) {
      // Before every spoke is filled, a pie click edits that spoke; afterwards it counts as a
      // heart click.
      if (Wheel.Instance.Slices[0].IsAllFilled) DoOnHeartClick(seg);
      else Wheel.Instance.Slices[seg].Edit();
    }

    /// <summary>
    /// Reloaded after having previously finished yatta: load all heartclicked spokes.
    /// </summary>
    public void DoOnReload() {
      // Guarded so it runs only once per wheel definition instance.
      if (_reloaded) return;
      _reloaded = true;
      // Highlights spokes 0 through Segs-2; DoOnFinish then highlights position Segs.
      for (int seg = 0; seg < Wheel.Instance.Wp.Segs - 1; seg++) {
        Wheel.Instance.Balloons.Hilite(seg);
      }
      DoOnFinish();
    }

    public void DoOnYatta() {
      Input.Data.yatta = @"Now click on the MOST EXCITING thing.";
      Wheel.Instance.DrawCenter(Input.Data.yatta, 1200);
      _currentSequence = 0;
      Wheel.Instance.DrawCursorBySeg(_currentSequence);
      Wheel.Instance.Balloons.RedUp(Segs);
      // A finalized result goes straight to DoOnReload instead of waiting for a new ranking.
      if ((bool)(Input.Data.GetMore("finalized") ?? false)) DoOnReload();
    }

    public void DoOnFinish() {
      // Sets the flag that sends the next DoOnYatta to DoOnReload.
      Input.Data.SetMore("finalized", true);
      Input.TriggerChanged();
      // Saved under the class name, YesWheel.
      Saver.SaveAsThing(GetType().Name);
      Wheel.Instance.EraseCursor();
      Input.Data.yatta = " ";
      Wheel.Instance.DrawCenter(Input.Data.yatta);
      Wheel.Instance.Balloons.Hilite(Segs);
      Yatta.YattaSpin(delegate {
        Input.Data.yatta = "Yay!<br><br>GO DO IT<br><font size='-1'>until you can do it<br>no more</font>";
        Wheel.Instance.DrawCenter(Input.Data.yatta);
        Wheel.Instance.DrawCursorSlice(Wheel.Instance.CursorSegToDeg(0), Wheel.Instance.CursorSegToDeg(1), AppStyle.DoneColorKey);
      });
    }
    #endregion

    public void DoOnReWheel() {
      if (Wheel.Instance == null || Input.Data == null) return;
      // When NextEmptySeg(0) returns more than 0 the center is blanked; DoOnBlur shows ClickHere
      // only when it returns 0.
      if (Input.NextEmptySeg(0) > 0) {
        Input.Data.yatta = " ";
        Wheel.Instance.DrawCenter(Input.Data.yatta, 1200);
      }
      Wheel.Instance.Wp.DidYatta = false;
      Snsb.Defer(Input.EditNext);
    }

    public void DoOnBlur() {
      if (Wheel.Instance == null || Input.Data == null) return;
      Wheel.Instance.Wp.DidYatta = false;
      if (Input.NextEmptySeg(0) == 0) {
        Input.Data.yatta = ClickHere;
        Wheel.Instance.DrawCenter(Input.Data.yatta, 1200);
      }
    }
  }
}
