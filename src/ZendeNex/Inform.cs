/*
 * Writes a formatted message to the browser console through console.log or console.error; the
 * format uses string.Format placeholders, so literal braces must be doubled.
 */
using System.Html;

namespace ZendeNex
{
    /// <summary>Messages to the browser console.</summary>
    public static class Inform
    {
        public static void Debug(string format, params object[] args) { Log("log", format, args); }
        public static void Error(string format, params object[] args) { Log("error", format, args); }

        static void Log(string level, string format, object[] args)
        {
            JsBridge.Call(JsBridge.GlobalObj("console"), level, string.Format(format, args));
        }
    }
}
