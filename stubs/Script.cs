// Stand-in for Script#'s core runtime members: Script (Literal, Eval, Value, Prompt), the
// Script#-only statics on Type and string/array members, JSON, and the compiler attributes.
using System.Collections;
using System.Html;
using System.Reflection;
using System.Text.Json.Nodes;

namespace System
{
    public static class Script
    {
        public static object Literal(string code, params object[] args) => JsBridge.Literal(code, args);
        public static object Eval(string code) => JsBridge.Eval(code);
        public static string Prompt(string message) => Window.Prompt(message);

        /// <summary>JavaScript's `a || b`.</summary>
        public static T Value<T>(T a, T b) => a == null || a.Equals(default(T)) ? b : a;
    }

    public static class ScriptExtensions
    {
        extension(Type)
        {
            /// <summary>JavaScript's typeof of the value.</summary>
            public static string GetScriptType(object o) => o switch
            {
                null => "undefined",
                Delegate => "function",
                string or char => "string",
                bool => "boolean",
                int or double or float or long or short or decimal => "number",
                _ => "object",
            };

            public static object GetField(object o, string name) =>
                o is Collections.Dictionary d ? d[name] : o.GetType().GetField(name)?.GetValue(o) ?? o.GetType().GetProperty(name)?.GetValue(o);

            public static void SetField(object o, string name, object value)
            {
                if (o is Collections.Dictionary d) { d[name] = value; return; }
                // A name that is not a public field of a non-Dictionary object is ignored here,
                // whereas JavaScript would add it as a new property; a public property of that
                // name is not set either.
                var f = o.GetType().GetField(name);
                // The value goes through the bridge and back to fit the field's type, so a double
                // 3.0 set on an int field arrives as 3.
                f?.SetValue(o, JsBridge.FromJs(JsBridge.ToJs(value), f.FieldType));
            }

            /// <summary>Deleting a field leaves it unset: its type's default.</summary>
            public static void DeleteField(object o, string name)
            {
                if (o is Collections.Dictionary d) { d.Remove(name); return; }
                var f = o.GetType().GetField(name);
                f?.SetValue(o, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }

            // A method name that is not found gives null here, whereas in JavaScript calling a
            // missing member throws.
            public static object InvokeMethod(object o, string name, params object[] args) =>
                o.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)?.Invoke(o, args);
        }

        /// <summary>Sets an option object's fields from name/value pairs (Script#'s object literal).</summary>
        public static void SetFields(object target, object[] nameValuePairs)
        {
            for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
            {
                var name = nameValuePairs[i] is Enum e ? JsBridge.ScriptName(e) : nameValuePairs[i].ToString();
                var f = target.GetType().GetField(name);
                if (f == null) continue;
                var v = nameValuePairs[i + 1];
                if (v is Delegate d && !f.FieldType.IsInstanceOfType(v) && f.FieldType == typeof(Action))
                    v = (Action)(() => d.DynamicInvoke(new object[d.Method.GetParameters().Length]));
                f.SetValue(target, v);
            }
        }

        /// <summary>
        /// A negative start is clamped to 0 here, whereas JavaScript's substr counts a negative
        /// start back from the end.
        /// </summary>
        public static string Substr(this string s, int start) => start >= s.Length ? "" : s.Substring(Math.Max(0, start));
        public static char CharAt(this string s, int i) => i >= 0 && i < s.Length ? s[i] : '\0';
        public static string[] Extract(this string[] a, int start, int count)
        {
            start = Math.Clamp(start, 0, a.Length);
            var r = new string[Math.Clamp(count, 0, a.Length - start)];
            Array.Copy(a, start, r, 0, r.Length);
            return r;
        }
        public static string Join(this string[] a, string sep) => string.Join(sep, a);
    }
}

namespace System.Serialization
{
    /// <summary>JSON as Script# kept it: public fields and properties, Dictionary as an object.</summary>
    public static class Json
    {
        public static string Stringify(object o) => ToNode(o)?.ToJsonString() ?? "null";

        public static JsonNode ToNode(object o)
        {
            switch (o)
            {
                // A delegate becomes JSON null, so a delegate field is written as "name":null
                // where JSON.stringify leaves the key out, and Stringify of a delegate alone gives
                // "null" where JavaScript gives undefined.
                case null or Delegate or IJsWrapper: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case char c: return JsonValue.Create(c.ToString());
                case Enum e: return JsonValue.Create(e.ToString());
                case int or long or short or byte: return JsonValue.Create(Convert.ToInt64(o));
                case double or float or decimal: return JsonValue.Create(Convert.ToDouble(o));
                case Collections.Dictionary d:
                    {
                        var r = new JsonObject();
                        foreach (var k in d.Keys) r[k] = ToNode(d[k]);
                        return r;
                    }
                case IDictionary gd:
                    {
                        var r = new JsonObject();
                        foreach (DictionaryEntry kv in gd) r[kv.Key.ToString()] = ToNode(kv.Value);
                        return r;
                    }
                case IEnumerable list:
                    {
                        var r = new JsonArray();
                        foreach (var x in list) r.Add(ToNode(x));
                        return r;
                    }
            }
            // A Date has no public instance fields or writable properties, so it is written as an
            // empty object, whereas JSON.stringify writes a date as a string.
            var obj = new JsonObject();
            foreach (var f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var v = f.GetValue(o);
                if (v != null) obj[f.Name] = ToNode(v);
            }
            foreach (var p in o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetIndexParameters().Length > 0 || !p.CanWrite) continue;
                var v = p.GetValue(o);
                if (v != null) obj[p.Name] = ToNode(v);
            }
            return obj;
        }

        public static object ParseAs(string json, Type t) => FromNode(JsonNode.Parse(json), t);

        public static object FromNode(JsonNode n, Type t)
        {
            if (n == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (n is JsonValue v)
            {
                var k = v.GetValueKind();
                if (u == typeof(object))
                    return k switch
                    {
                        Text.Json.JsonValueKind.String => v.GetValue<string>(),
                        Text.Json.JsonValueKind.True => true,
                        Text.Json.JsonValueKind.False => false,
                        _ => v.GetValue<double>() is double d && d == Math.Floor(d) && Math.Abs(d) < int.MaxValue ? (object)(int)d : v.GetValue<double>(),
                    };
                if (u == typeof(string)) return k == Text.Json.JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
                if (u == typeof(bool)) return k == Text.Json.JsonValueKind.True;
                if (u.IsEnum) return Enum.Parse(u, v.GetValue<string>());
                if (k == Text.Json.JsonValueKind.String) return Convert.ChangeType(v.GetValue<string>(), u, Globalization.CultureInfo.InvariantCulture);
                var num = v.GetValue<double>();
                return u == typeof(int) ? unchecked((int)(long)num) : Convert.ChangeType(num, u, Globalization.CultureInfo.InvariantCulture);
            }
            if (n is JsonArray a)
            {
                if (u.IsArray)
                {
                    var arr = Array.CreateInstance(u.GetElementType(), a.Count);
                    for (int i = 0; i < a.Count; i++) arr.SetValue(FromNode(a[i], u.GetElementType()), i);
                    return arr;
                }
                var list = u == typeof(object) ? new Collections.Generic.List<object>() : (IList)Activator.CreateInstance(u);
                var et = u.IsGenericType ? u.GetGenericArguments()[0] : typeof(object);
                foreach (var x in a) list.Add(FromNode(x, et));
                return list;
            }
            var o = (JsonObject)n;
            if (u == typeof(object) || u == typeof(Collections.Dictionary) || u.IsSubclassOf(typeof(Collections.Dictionary)))
            {
                var d = u == typeof(object) ? new Collections.Dictionary() : (Collections.Dictionary)Activator.CreateInstance(u);
                foreach (var kv in o) d[kv.Key] = FromNode(kv.Value, typeof(object));
                return d;
            }
            if (typeof(IDictionary).IsAssignableFrom(u))
            {
                var d = (IDictionary)Activator.CreateInstance(u);
                var vt = u.IsGenericType ? u.GetGenericArguments()[1] : typeof(object);
                foreach (var kv in o) d[kv.Key] = FromNode(kv.Value, vt);
                return d;
            }
            var r = u.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(u) : Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(u);
            foreach (var kv in o)
            {
                var f = u.GetField(kv.Key);
                if (f != null) { f.SetValue(r, FromNode(kv.Value, f.FieldType)); continue; }
                var p = u.GetProperty(kv.Key);
                if (p != null && p.CanWrite) p.SetValue(r, FromNode(kv.Value, p.PropertyType));
            }
            return r;
        }
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class)] public sealed class ImportedAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class IgnoreNamespaceAttribute : Attribute { }
    /// <summary>
    /// The name argument is dropped, so nothing can read it, whereas Script# uses it as the type's
    /// name in the generated script.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)] public sealed class ScriptNameAttribute : Attribute { public ScriptNameAttribute(string name) { } }
}

/// <summary>Script#: the method is another call form of the full overload of the same name.</summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
public sealed class AlternateSignatureAttribute : Attribute { }
