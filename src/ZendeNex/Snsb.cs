using System;
using System.Html;
using jQueryApi;

namespace ZendeNex
{
    public static class Snsb
    {
        public static string MasterId;

        /// <summary>Whether somebody is signed in to the site, as the sign-in (PxUser) tells.</summary>
        public static bool IsPxUser
        {
            get { return PxUser.IsSignedIn(); }
        }

        public static void Defer(Action fn) { Defer(fn, 0); }
        public static void Defer(Action fn, int ms) { Window.SetTimeout(fn, Math.Max(ms, 0)); }

        /// <summary>Polls every 13 ms; fn runs once, after the test first holds. The int (-1 at
        /// the one call) is not used.</summary>
        public static void WaitOn(Action fn, Func<bool> test)
        {
            Defer(() => { if (test()) fn(); else WaitOn(fn, test); }, 13);
        }
        public static void WaitOn(Action<object> fn, Func<bool> test, int ms) { WaitOn(() => fn(null), test); }

        public static bool IsEmpty(string s) { return string.IsNullOrEmpty(s); }

        /// <summary>1 to n.</summary>
        public static int RandomOf(int n)
        {
            return (int)Math.Floor(Random.Shared.NextDouble() * n) + 1;
        }

        public static void CancelEvent(this jQueryEvent e)
        {
            if (e == null) return;
            e.PreventDefault();
            e.StopPropagation();
        }

        /// <summary>The elements wrapped by the top window's jQuery.</summary>
        public static jQueryObject JQTop(jQueryObject el)
        {
            return JsBridge.Call<jQueryObject>(Window.Top.Js, "jQuery", el);
        }
    }
}
