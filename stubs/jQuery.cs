// Stand-in for Script#'s jQuery binding (jQueryApi): thin C# wrappers that call the page's real
// jQuery through the interop bridge.
using System.Collections;
using System.Html;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.JavaScript;

namespace jQueryApi
{
    public delegate void jQueryEventHandler(jQueryEvent e);

    public class jQueryPosition
    {
        public int Top, Left;
    }

    public class jQueryEvent : IJsWrapper
    {
        public JSObject Js { get; }
        public jQueryEvent(JSObject js) { Js = js; }
        public int Which => JsBridge.Get<int>(Js, "which");
        public bool ShiftKey => JsBridge.Get<bool>(Js, "shiftKey");
        public bool CtrlKey => JsBridge.Get<bool>(Js, "ctrlKey");
        public int PageX => JsBridge.Get<int>(Js, "pageX");
        public int PageY => JsBridge.Get<int>(Js, "pageY");
        public string Type => JsBridge.Get<string>(Js, "type");
        public Element Target => JsBridge.Get<Element>(Js, "target");
        public void PreventDefault() => JsBridge.Call(Js, "preventDefault");
        public void StopPropagation() => JsBridge.Call(Js, "stopPropagation");
    }

    /// <summary>The request object; it stays on the JS side (it is a thenable, which would cross as a task).</summary>
    public class jQueryXmlHttpRequest { }

    public class jQueryAjaxOptions
    {
        public string Url, DataType, Type, ContentType;
        public bool Async = true;
        public object Data;
        public Action<object, string, jQueryXmlHttpRequest> Success;
        public Action<jQueryXmlHttpRequest, string, Exception> Error;
    }

    public static class jQuery
    {
        static jQueryObject Q(params object[] args) => new jQueryObject(JsBridge.CallPath<JSObject>("jQuery", args));

        public static jQueryObject Select(string selector) => Q(selector);
        public static jQueryObject Select(string selector, Element context) => Q(selector, context);
        public static jQueryObject Select(string selector, jQueryObject context) => Q(selector, context);
        public static jQueryObject FromHtml(string html) => Q(html);
        public static jQueryObject FromElement(Element el) => Q(el);
        public static jQueryObject FromObject(object o) => Q(o);
        public static jQueryObject Document => Q(System.Html.Document.Instance);
        public static jQueryObject This => JsBridge.This is jQueryObject j ? j : Q(JsBridge.This);
        public static void OnDocumentReady(Action fn) => Q(fn);

        public static void Ajax(jQueryAjaxOptions o)
        {
            var js = JsBridge.NewObject();
            JsBridge.Set(js, "url", o.Url);
            JsBridge.Set(js, "dataType", o.DataType);
            JsBridge.Set(js, "type", o.Type ?? "GET");
            JsBridge.Set(js, "async", o.Async);
            JsBridge.Set(js, "data", o.Data);
            if (o.ContentType != null) JsBridge.Set(js, "contentType", o.ContentType);
            if (o.Success != null)
                JsBridge.Set(js, "success", (Action<object, string>)((d, s) => o.Success(d, s, null)));
            if (o.Error != null)
                JsBridge.Set(js, "error", (Action<object, string, string>)((x, s, e) => o.Error(null, s, new Exception(e ?? s))));
            // The jqXHR (a thenable) must not cross to C#: it would become a Task whose failure goes unhandled.
            JsBridge.Literal("(function (o, f) { if (f) o.error = function (x, s, e) { f(null, s, e); }; jQuery.ajax(o); })({0}, {0}.error)", js);
        }

        /// <summary>Copies each field of source that is set (not its type's default) onto target.</summary>
        public static object Extend(object target, object source) => Extend(false, target, source);

        public static object Extend(bool deep, object target, object source)
        {
            if (source == null || target == null) return target;
            if (target is IList tl && source is IList sl)
            {
                for (int i = 0; i < sl.Count; i++)
                {
                    var v = deep ? Copy(sl[i]) : sl[i];
                    if (i < tl.Count) tl[i] = v; else tl.Add(v);
                }
                return target;
            }
            foreach (var (name, value, type) in Members(source))
            {
                // Null and every value-type default such as 0 or false are skipped, whereas
                // jQuery.extend skips only undefined and copies null, 0 and false.
                if (value == null || (type.IsValueType && value.Equals(Activator.CreateInstance(type)))) continue;
                var v = deep ? Copy(value) : value;
                if (target is Dictionary d) { d[name] = v; continue; }
                var f = target.GetType().GetField(name);
                // Onto a target that is not a Dictionary, a value lands only in an existing public
                // field whose type accepts it, so properties and unknown names are dropped,
                // whereas jQuery.extend adds any property to the target.
                if (f != null && f.FieldType.IsInstanceOfType(v)) f.SetValue(target, v);
            }
            return target;
        }

        static System.Collections.Generic.List<(string, object, Type)> Members(object o)
        {
            var r = new System.Collections.Generic.List<(string, object, Type)>();
            if (o is Dictionary d) { foreach (var k in d.Keys) r.Add((k, d[k], typeof(object))); return r; }
            foreach (var f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) r.Add((f.Name, f.GetValue(o), f.FieldType));
            foreach (var p in o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (p.GetIndexParameters().Length == 0) r.Add((p.Name, p.GetValue(o), p.PropertyType));
            return r;
        }

        static object Copy(object v)
        {
            if (v == null || v is string || v.GetType().IsValueType || v is Delegate || v is IJsWrapper) return v;
            var t = v.GetType();
            // Deep copying here clones any other reference object, class instances included,
            // through a parameterless constructor or an uninitialized instance, whereas
            // jQuery.extend with deep set clones only arrays and plain objects and copies other
            // objects by reference.
            var c = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
            if (c is IList cl) cl.Clear();
            return Extend(true, c, v);
        }
    }

    public partial class jQueryObject : IJsWrapper
    {
        public JSObject Js { get; }
        public jQueryObject(JSObject js) { Js = js; }

        jQueryObject J(string m, params object[] a) => new jQueryObject(JsBridge.Call<JSObject>(Js, m, a));
        T V<T>(string m, params object[] a) => JsBridge.Call<T>(Js, m, a);

        public int Length => JsBridge.Get<int>(Js, "length");
        public Element this[int index] => JsBridge.Get<Element>(Js, index.ToString());
        public Element[] GetElements()
        {
            var r = new Element[Length];
            for (int i = 0; i < r.Length; i++) r[i] = this[i];
            return r;
        }
        public T Plugin<T>() where T : class => (T)(object)this;

        public jQueryObject AddClass(string c) => J("addClass", c);
        public jQueryObject RemoveClass(string c) => J("removeClass", c);
        public jQueryObject Animate(Dictionary props, Dictionary options) => J("animate", props, options);
        public jQueryObject Append(object content) => J("append", content);
        public jQueryObject Prepend(string content) => J("prepend", content);
        public jQueryObject AppendTo(object target) => J("appendTo", target);
        public jQueryObject PrependTo(object target) => J("prependTo", target);
        public jQueryObject InsertAfter(jQueryObject target) => J("insertAfter", target);
        public jQueryObject InsertBefore(jQueryObject target) => J("insertBefore", target);
        public jQueryObject Before(string content) => J("before", content);
        public jQueryObject Wrap(string html) => J("wrap", html);
        public jQueryObject Attribute(string name, string value) => J("attr", name, value);
        public string GetAttribute(string name) => V<string>("attr", name);
        public jQueryObject Property(string name, object value) => J("prop", name, value);
        public jQueryObject CSS(object props) => J("css", props);
        public jQueryObject CSS(string name, string value) => J("css", name, value);
        public string GetCSS(string name) => V<string>("css", name);
        public jQueryObject Data(string key, object value) => J("data", key, value);
        public object GetDataValue(string key) => JsBridge.Call(Js, "data", key);
        public jQueryObject Each(Action<int, Element> fn) => J("each", fn);
        public jQueryObject Empty() => J("empty");
        public jQueryObject Remove() => J("remove");
        public jQueryObject Eq(int i) => J("eq", i);
        public jQueryObject First() => J("first");
        public jQueryObject Find(string s) => J("find", s);
        public jQueryObject Children(string s) => J("children", s);
        public jQueryObject Closest(string s) => J("closest", s);
        public jQueryObject Parent() => J("parent");
        public jQueryObject Clone(bool withData, bool deep) => J("clone", withData, deep);
        public bool Is(string s) => V<bool>("is", s);
        public jQueryObject Show() => J("show");
        public jQueryObject Hide() => J("hide");
        public jQueryObject FadeIn() => J("fadeIn");
        public jQueryObject FadeIn(int ms) => J("fadeIn", ms);
        public jQueryObject FadeOut(int ms, Action done) => J("fadeOut", ms, done);
        public jQueryObject SlideDown(int ms) => J("slideDown", ms);
        public jQueryObject SlideDown(int ms, Action done) => J("slideDown", ms, done);
        public jQueryObject SlideUp(int ms, Action done) => J("slideUp", ms, done);
        public jQueryObject Focus() => J("focus");
        public jQueryObject Click() => J("click");
        public jQueryObject Click(jQueryEventHandler h) => J("click", h);
        public jQueryObject Blur(jQueryEventHandler h) => J("blur", h);
        public jQueryObject Change(jQueryEventHandler h) => J("change", h);
        public jQueryObject Keydown(jQueryEventHandler h) => J("keydown", h);
        public jQueryObject Resize(jQueryEventHandler h) => J("resize", h);
        public jQueryObject Bind(string ev, jQueryEventHandler h) => J("on", ev, h);
        public jQueryObject On(string ev, jQueryEventHandler h) => J("on", ev, h);
        public jQueryObject On(string ev, string selector, jQueryEventHandler h) => J("on", ev, selector, h);
        public jQueryObject Off(string ev) => J("off", ev);
        public jQueryObject Trigger(string ev) => J("trigger", ev);
        public jQueryObject Html(object html) => J("html", html);
        public string GetHtml() => V<string>("html");
        public jQueryObject Text(string text) => J("text", text);
        public string GetText() => V<string>("text");
        public jQueryObject Value(string v) => J("val", v);
        public string GetValue() => V<string>("val");
        public int GetWidth() => V<int>("width");
        public int GetHeight() => V<int>("height");
        public jQueryObject Height(int h) => J("height", h);
        public int GetOuterWidth() => V<int>("outerWidth");
        public int GetOuterWidth(bool margins) => V<int>("outerWidth", margins);
        public int GetOuterHeight() => V<int>("outerHeight");
        public int GetOuterHeight(bool margins) => V<int>("outerHeight", margins);
        public jQueryPosition GetOffset()
        {
            var o = V<JSObject>("offset");
            return o == null ? null : new jQueryPosition { Top = JsBridge.Get<int>(o, "top"), Left = JsBridge.Get<int>(o, "left") };
        }
    }
}
