// Stand-in for the Script# compiler's runtime: the bridge between the C# stubs and the page's
// JavaScript (stubs/interop.js). C# values go to JS as JS values (Dictionary and other objects as
// plain objects, delegates as functions, wrappers as their JS object); JS values come back as the
// C# type the caller asks for.
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices.JavaScript;
using System.Threading.Tasks;
using jQueryApi;

namespace System.Html
{
    /// <summary>A C# wrapper around a JS object (jQuery object, element, event, window...).</summary>
    public interface IJsWrapper { JSObject Js { get; } }

    public static partial class JsBridge
    {
        const string M = "interop";
        public static Task Load() => JSHost.ImportAsync(M, "../interop.js");

        [JSImport("global", M)] public static partial JSObject Global();
        [JSImport("get", M)] [return: JSMarshalAs<JSType.Any>] private static partial object RawGet(JSObject o, string k);
        [JSImport("set", M)] private static partial void RawSet(JSObject o, string k, [JSMarshalAs<JSType.Any>] object v);
        [JSImport("call", M)] [return: JSMarshalAs<JSType.Any>] private static partial object RawCall(JSObject o, string m, [JSMarshalAs<JSType.Array<JSType.Any>>] object[] args);
        [JSImport("callPath", M)] [return: JSMarshalAs<JSType.Any>] private static partial object RawCallPath(string path, [JSMarshalAs<JSType.Array<JSType.Any>>] object[] args);
        [JSImport("newObject", M)] public static partial JSObject NewObject();
        [JSImport("newArray", M)] public static partial JSObject NewArray();
        [JSImport("push", M)] private static partial void RawPush(JSObject a, [JSMarshalAs<JSType.Any>] object v);
        [JSImport("keys", M)] public static partial string[] Keys(JSObject o);
        [JSImport("fn", M)] private static partial JSObject Fn([JSMarshalAs<JSType.Function<JSType.Object>>] Action<JSObject> cb);
        [JSImport("kind", M)] public static partial string Kind([JSMarshalAs<JSType.Any>] object v);
        [JSImport("literal", M)] [return: JSMarshalAs<JSType.Any>] private static partial object RawLiteral(string code, [JSMarshalAs<JSType.Array<JSType.Any>>] object[] args);
        [JSImport("evaluate", M)] [return: JSMarshalAs<JSType.Any>] private static partial object RawEval(string code);
        [JSImport("toJson", M)] public static partial string ToJson([JSMarshalAs<JSType.Any>] object v);

        /// <summary>The `this` of the JS call now running a C# callback (jQuery.This).</summary>
        public static object This;

        public static object Get(JSObject o, string k) => FromJs(RawGet(o, k));
        public static T Get<T>(JSObject o, string k) => (T)FromJs(RawGet(o, k), typeof(T));
        public static void Set(JSObject o, string k, object v) => RawSet(o, k, ToJs(v));
        public static object Call(JSObject o, string m, params object[] args) => FromJs(RawCall(o, m, ToJsArgs(args)));
        public static T Call<T>(JSObject o, string m, params object[] args) => (T)FromJs(RawCall(o, m, ToJsArgs(args)), typeof(T));
        /// <summary>Calls a global function by its dotted path ("jQuery", "jQuery.ajax", "Date.now"),
        /// with `this` its owner. JS functions never cross to C# as values (they come back null).</summary>
        public static T CallPath<T>(string path, params object[] args) => (T)FromJs(RawCallPath(path, ToJsArgs(args)), typeof(T));
        public static object Literal(string code, params object[] args) => FromJs(RawLiteral(code, ToJsArgs(args)));
        public static object Eval(string code) => FromJs(RawEval(code));
        public static JSObject GlobalObj(string name) => (JSObject)RawGet(Global(), name);

        static object[] ToJsArgs(object[] args)
        {
            var r = new object[args.Length];
            for (int i = 0; i < args.Length; i++) r[i] = ToJs(args[i]);
            return r;
        }

        /// <summary>Script# enum names are camel-cased in JavaScript (DialogClass → dialogClass).</summary>
        public static string ScriptName(Enum e)
        {
            var s = e.ToString();
            return char.ToLowerInvariant(s[0]) + s.Substring(1);
        }

        public static object ToJs(object v)
        {
            switch (v)
            {
                case null: return null;
                case string or bool or JSObject: return v;
                case char c: return c.ToString();
                case int or long or short or byte or float or double or decimal or uint: return Convert.ToDouble(v);
                case Enum e: return ScriptName(e);
                case IJsWrapper w: return w.Js;
                case Delegate d: return Fn(ctx => Callback(d, ctx));
                // A new JS object is built from a snapshot of the keys, so properties the called
                // script adds or changes never reach the C# Dictionary, unlike Script#, where both
                // are one object.
                case Collections.Dictionary dict:
                    {
                        var o = NewObject();
                        foreach (var k in dict.Keys) RawSet(o, k, ToJs(dict[k]));
                        return o;
                    }
                case IDictionary gd:
                    {
                        var o = NewObject();
                        foreach (DictionaryEntry kv in gd) RawSet(o, kv.Key.ToString(), ToJs(kv.Value));
                        return o;
                    }
                // Lists likewise go over as a fresh array, so the script's pushes or edits are not
                // seen in the C# list.
                case IEnumerable list:
                    {
                        var a = NewArray();
                        foreach (var x in list) RawPush(a, ToJs(x));
                        return a;
                    }
            }
            // Any other object is copied into a new plain object, leaving out members that are
            // null, whereas Script# passes the object itself, null members included.
            var obj = NewObject();
            foreach (var f in v.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var x = f.GetValue(v);
                if (x != null) RawSet(obj, f.Name, ToJs(x));
            }
            foreach (var p in v.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetIndexParameters().Length > 0) continue;
                var x = p.GetValue(v);
                if (x != null) RawSet(obj, p.Name, ToJs(x));
            }
            return obj;
        }

        static void Callback(Delegate d, JSObject ctx)
        {
            var args = (object[])RawGet(ctx, "args");
            var ps = d.Method.GetParameters();
            var values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                values[i] = i < args.Length ? FromJs(args[i], ps[i].ParameterType) : Default(ps[i].ParameterType);
            var oldThis = This;
            This = FromJs(RawGet(ctx, "self"));
            try
            {
                var r = d.DynamicInvoke(values);
                if (d.Method.ReturnType != typeof(void)) RawSet(ctx, "ret", ToJs(r));
            }
            catch (TargetInvocationException ex)
            {
                Console.Error.WriteLine(ex.InnerException);
                throw ex.InnerException;
            }
            finally { This = oldThis; }
        }

        static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

        /// <summary>A JS value as the C# value it stands for when the caller does not say.</summary>
        public static object FromJs(object v)
        {
            switch (v)
            {
                case null: return null;
                case double d: return d == Math.Floor(d) && Math.Abs(d) < int.MaxValue ? (object)(int)d : d;
                case object[] a: return Array.ConvertAll(a, x => FromJs(x));
                case JSObject o:
                    switch (Kind(o))
                    {
                        case "jquery": return new jQueryObject(o);
                        case "element": return Element.Wrap(o);
                        case "document": return new DocumentInstance(o);
                        case "window": return new WindowInstance(o);
                        case "event": return new jQueryEvent(o);
                        // Plain objects come back as a Dictionary copy, so writes to it later do
                        // not change the JS object.
                        default: return Collections.Dictionary.FromJs(o);
                    }
            }
            return v;
        }

        /// <summary>A JS value as the C# type t.</summary>
        public static object FromJs(object v, Type t)
        {
            if (t == typeof(object)) return FromJs(v);
            if (v == null) return Default(t);
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (v is JSObject o)
            {
                if (u == typeof(JSObject)) return o;
                if (u == typeof(jQueryObject)) return new jQueryObject(Kind(o) == "jquery" ? o : CallPath<JSObject>("jQuery", o));
                if (u == typeof(Element) || u.IsSubclassOf(typeof(Element))) return Element.Wrap(o);
                var ctor = u.GetConstructor(new[] { typeof(JSObject) });
                if (ctor != null) return ctor.Invoke(new object[] { o });
                var x = FromJs(v);
                if (u.IsInstanceOfType(x)) return x;
                if (x is Collections.Dictionary dict) return Serialization.Json.ParseAs(ToJson(o), u);
                return x;
            }
            if (u == typeof(string)) return v is bool b ? (b ? "true" : "false") : Convert.ToString(v, Globalization.CultureInfo.InvariantCulture);
            if (u == typeof(bool)) return v is bool bb ? bb : v is double dd ? dd != 0 && !double.IsNaN(dd) : v is string s ? s.Length > 0 : true;
            if (u == typeof(int)) return v is double di ? (double.IsNaN(di) ? 0 : (int)di) : Convert.ToInt32(v, Globalization.CultureInfo.InvariantCulture);
            if (u.IsPrimitive) return Convert.ChangeType(v, u, Globalization.CultureInfo.InvariantCulture);
            return v;
        }
    }
}
