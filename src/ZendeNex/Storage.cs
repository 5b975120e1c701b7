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
        public static object GetLocal(string key) { return Read(Window.LocalStorage, key); }
        public static void SetLocal(string key, object value) { Write(Window.LocalStorage, key, value); }

        public static void DefaultLocal(string key, object value)
        {
            if (Window.LocalStorage.GetItem(key) == null) SetLocal(key, value);
        }

        public static bool GetSession(string key) { return (Read(Window.SessionStorage, key) as bool?) == true; }
        public static object GetSession(string key, bool json) { return Read(Window.SessionStorage, key); }
        public static void SetSession(string key, object value) { Write(Window.SessionStorage, key, value); }
        public static void SetSession(string key, object value, bool json) { Write(Window.SessionStorage, key, value); }
        public static void RemoveSession(string key) { Window.SessionStorage.RemoveItem(key); }

        static void Write(DomStorage s, string key, object value)
        {
            var type = value == null ? null : value.GetType().FullName;
            s.SetItem(key, new JsonObject { ["type"] = type, ["value"] = Json.ToNode(value) }.ToJsonString());
        }

        /// <summary>A value not stored in the typed form reads as its JSON value, or as the raw string.</summary>
        static object Read(DomStorage s, string key)
        {
            var raw = s.GetItem(key) as string;
            if (raw == null) return null;
            try
            {
                var n = JsonNode.Parse(raw);
                var o = n as JsonObject;
                if (o != null && o.Count == 2)
                {
                    var t = o["type"] as JsonValue;
                    if (t != null && o.ContainsKey("value"))
                    {
                        var type = Type.GetType(t.ToString());
                        if (type != null)
                            return Json.FromNode(o["value"], type);
                    }
                }
                return Json.FromNode(n, typeof(object));
            }
            catch (JsonException) { return raw; }
        }
    }
}
