using System;
using System.Html;
using System.Serialization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ZendeNex
{
    /// <summary>
    /// Local and session storage as JSON, with the .NET type name beside the value, so a value
    /// reads back as the type it was stored as. Script#'s json flag is kept: values are always JSON.
    /// </summary>
    public static class Storage
    {
        public static object GetLocal(string key) => Read(Window.LocalStorage, key);
        public static void SetLocal(string key, object value) => Write(Window.LocalStorage, key, value);
        public static void RemoveLocal(string key) => Window.LocalStorage.RemoveItem(key);

        public static void DefaultLocal(string key, object value)
        {
            if (Window.LocalStorage.GetItem(key) == null) SetLocal(key, value);
        }

        public static bool GetSession(string key) => Read(Window.SessionStorage, key) is true;
        public static object GetSession(string key, bool json) => Read(Window.SessionStorage, key);
        public static void SetSession(string key, object value) => Write(Window.SessionStorage, key, value);
        public static void SetSession(string key, object value, bool json) => Write(Window.SessionStorage, key, value);
        public static void RemoveSession(string key) => Window.SessionStorage.RemoveItem(key);

        static void Write(DomStorage s, string key, object value) =>
            s.SetItem(key, new JsonObject { ["type"] = value?.GetType().FullName, ["value"] = Json.ToNode(value) }.ToJsonString());

        /// <summary>A value not stored in the typed form reads as its JSON value, or as the raw string.</summary>
        static object Read(DomStorage s, string key)
        {
            var raw = s.GetItem(key) as string;
            if (raw == null) return null;
            try
            {
                var n = JsonNode.Parse(raw);
                if (n is JsonObject o && o.Count == 2 && o["type"] is JsonValue t && o.ContainsKey("value") && Type.GetType(t.ToString()) is Type type)
                    return Json.FromNode(o["value"], type);
                return Json.FromNode(n, typeof(object));
            }
            catch (JsonException) { return raw; }
        }
    }
}
