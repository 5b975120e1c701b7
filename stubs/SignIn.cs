// Stand-ins for the site's sign-in (PxUser), Facebook login (FbApi) and site toolbar (PnxSite):
// nobody signs in here.
using System;
using System.Linq;
using jQueryApi;

namespace ZendeNex
{
    public static class FbApi
    {
        public static string Id = null;
        public static bool IsFbId(string id) => !string.IsNullOrEmpty(id) && id.All(char.IsAsciiDigit);
    }

    public static class PxUser
    {
        public static bool IsSignedIn() => false;
        public static string TopSession() => null;
        public static void TryLogin(Action<bool> fn) => fn(false);
    }
}

namespace PnxCommon
{
    public static class PnxSite
    {
        public static void ConfigPage() { }
        public static void LoadToolbar() => jQuery.Select("body").Prepend("<div id='PnxToolWrapper' style='height:0'></div>");
        public static void InstallUserEvents() { }
    }
}
