/*
 * Holds the GeoInfo from GeoIp.Lookup, filled once when the class initialises, and sends a given
 * window to a new URL or reloads it through that window's location object.
 */
using System.Html;
using System.Runtime.InteropServices.JavaScript;

namespace ZendeNex
{
    public class GeoInfo
    {
        public string ip, city, region_name, country_name;
    }

    public static class BrowserUser
    {
        public static GeoInfo GeoInfo = GeoIp.Lookup();

        /// <summary>Takes the site's top session as the master id when someone is signed in.</summary>
        public static void GetTopSession() { Snsb.MasterId = PxUser.TopSession() ?? Snsb.MasterId; }

        public static void ReloadPage() { ReloadPage(Window.Self); }
        public static void ReloadPage(WindowInstance w) { JsBridge.Call(Location(w), "reload"); }
        public static void Relink(string url, WindowInstance w) { JsBridge.Set(Location(w), "href", url); }

        /// <summary>
        /// ReloadPage and Relink both go through this, so they act on the window passed in, such as
        /// Window.Top from a frame.
        /// </summary>
        static JSObject Location(WindowInstance w) { return JsBridge.Get<JSObject>(w.Js, "location"); }
    }
}
