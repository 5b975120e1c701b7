/*
 * Runs the completion sequence once everything is filled. OnYatta checks that all slices, the
 * center statement and the were text are non-empty and that the sequence hasn't run yet. It then
 * either hands off to the wheel type's OnYatta hook or saves, shows the save button and spins.
 * YattaSpin dims the listed pieces and spins the wheel. It then runs the end hook or raises
 * WheelFinishEv, and 700 ms later may show fireworks, which UnYatta removes after YattaDuration.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using jQueryApi;
using PnxCommon;
using ZendeNex;

namespace MagicWheel
{
    public class Yatta
    {
        #region YATTA Spin
        public const string WheelFinishEv = "PnxWheelFinishEv";

        [AlternateSignature]public static void YattaSpin() { YattaSpin(null); }

        public static void OnYatta()
        {
            bool ok = Input.First.IsAllFilled;
            if (Snsb.IsEmpty(Input.Data.yatta) || Snsb.IsEmpty(Input.Data.were)) ok = false;
            // DidYatta is set before any work, so later calls from balloons or Enter keys return
            // at once.
            if (!ok || Wheel.Instance.Wp.DidYatta) return; Wheel.Instance.Wp.DidYatta = true;
            // The were box is hidden on both paths.
            if (Wheel.Instance.Wp.OnYatta != null) { if (Input.WereEl != null) Input.WereEl.Hide(); Wheel.Instance.Wp.OnYatta(); }
            else { Saver.SaveAsThing(Wheel.Instance.Wp.GetType().Name); jQuery.Select("#SaveBtn").FadeIn(); if (Input.WereEl != null) Input.WereEl.Hide();  YattaSpin(); }
        }

        public static void YattaSpin(Action after)
        {
            DimSum();
            Wheel.Instance.SpinWheel(delegate
            {
                if (after != null) after();
                if (Wheel.Instance.Wp.OnYattaEnd != null) Wheel.Instance.Wp.OnYattaEnd();
                else jQuery.Document.Trigger(WheelFinishEv);
                My.Ping(My.KyCompleteFw);
                Snsb.Defer(delegate
                {
                    if (Wheel.Instance.Wp.DoFireworks)
                    {
                        jQuery.FromHtml("<img id='Fireworks' class='yatta' src='nsb/fw/images/animated-fireworks.gif'/>").AppendTo(Wheel.Instance.FwEl);
                        jQuery.FromHtml("<img id='Fireworks2' class='yatta' src='nsb/fw/images/animated-fireworks2.gif'/>").AppendTo(Wheel.Instance.FwEl);
                        Snsb.Defer(UnYatta, Wheel.Instance.Wp.YattaDuration);
                    }
                }, 700);
            }, Wheel.Instance.Wp.YattaStopDeg, 2000);
        }

        public static void UnYatta()
        {
            jQuery.Select(".yatta").Remove();
        }
        #endregion

        public static void DimSum()
        {
            // Only the pieces listed in YattaDim fade, to 0.3 opacity over 1000 ms.
            foreach (int idx in Wheel.Instance.Wp.YattaDim) jQuery.Select("#Piece" + idx).Animate(new Dictionary("opacity", .3), new Dictionary("duration", 1000));
        }

        public static void UnDim()
        {
            // Clears inline opacity on every wheel piece, undoing DimSum.
            jQuery.Select(".WheelWheel > div").CSS(new Dictionary("opacity", ""));
        }
    }
}
