// Stand-in for Script#'s HTML DOM binding (System.Html): wrappers over the page's window,
// document, elements, storage and Date, through the interop bridge.
using System.Runtime.InteropServices.JavaScript;

namespace System.Html
{
    public class Element : IJsWrapper
    {
        public JSObject Js { get; }
        public Element(JSObject js) { Js = js; }

        /// <summary>Wraps a DOM element as its Script# type (a canvas as NsbMath.Canvas).</summary>
        public static Element Wrap(JSObject js) =>
            js == null ? null : JsBridge.Get<string>(js, "tagName") == "CANVAS" ? new NsbMath.Canvas(js) : new Element(js);

        public Element AppendChild(Element child) { JsBridge.Call(Js, "appendChild", child); return child; }
        public T GetField<T>(string name) => JsBridge.Get<T>(Js, name);
        public void SetField(string name, object value) => JsBridge.Set(Js, name, value);
        public DocumentInstance OwnerDocument => new DocumentInstance(JsBridge.Get<JSObject>(Js, "ownerDocument"));
        public Style Style => new Style(JsBridge.Get<JSObject>(Js, "style"));
    }

    public class Style : IJsWrapper
    {
        public JSObject Js { get; }
        public Style(JSObject js) { Js = js; }
    }

    public class ElementCollection
    {
        readonly JSObject _js;
        public ElementCollection(JSObject js) { _js = js; }
        public Element this[int index] => JsBridge.Get<Element>(_js, index.ToString());
    }

    public class DocumentInstance : IJsWrapper
    {
        public JSObject Js { get; }
        public DocumentInstance(JSObject js) { Js = js; }
        public Element Body => JsBridge.Get<Element>(Js, "body");
    }

    public static class Document
    {
        public static DocumentInstance Instance => new DocumentInstance(JsBridge.GlobalObj("document"));
        public static Element Body => Instance.Body;
        public static Element CreateElement(string tag) => JsBridge.Call<Element>(Instance.Js, "createElement", tag);
        public static ElementCollection GetElementsByTagName(string tag) =>
            new ElementCollection(JsBridge.Call<JSObject>(Instance.Js, "getElementsByTagName", tag));
    }

    public class Location
    {
        readonly JSObject _js;
        public Location(JSObject js) { _js = js; }
        public string Pathname => JsBridge.Get<string>(_js, "pathname");
        public string Href => JsBridge.Get<string>(_js, "href");
    }

    /// <summary>The browser's navigator; also readable by name, as a script object.</summary>
    public class Navigator : Collections.Dictionary
    {
        public Navigator(JSObject js)
        {
            // Only these three navigator properties are copied, once, at construction; any other
            // name reads null here, though the browser's navigator has many more.
            foreach (var k in new[] { "platform", "userAgent", "vendor" }) this[k] = JsBridge.Get<string>(js, k);
        }
        public string Platform => (string)this["platform"];
        public string UserAgent => (string)this["userAgent"];
    }

    public class DomStorage
    {
        readonly JSObject _js;
        public DomStorage(JSObject js) { _js = js; }
        public object GetItem(string key) => JsBridge.Call(_js, "getItem", key);
        public void SetItem(string key, string value) => JsBridge.Call(_js, "setItem", key, value);
        public void RemoveItem(string key) => JsBridge.Call(_js, "removeItem", key);
    }

    public class WindowInstance : IJsWrapper
    {
        public JSObject Js { get; }
        public WindowInstance(JSObject js) { Js = js; }
        public Location Location => new Location(JsBridge.Get<JSObject>(Js, "location"));
    }

    public static class Window
    {
        static JSObject W => JsBridge.Global();
        public static WindowInstance Self => new WindowInstance(W);
        public static WindowInstance Top => new WindowInstance(JsBridge.Get<JSObject>(W, "top"));
        public static Location Location => Self.Location;
        public static Navigator Navigator => new Navigator(JsBridge.Get<JSObject>(W, "navigator"));
        public static DomStorage LocalStorage => new DomStorage(JsBridge.Get<JSObject>(W, "localStorage"));
        public static DomStorage SessionStorage => new DomStorage(JsBridge.Get<JSObject>(W, "sessionStorage"));
        public static int SetInterval(Action fn, int ms) => JsBridge.Call<int>(W, "setInterval", fn, ms);
        public static void ClearInterval(int id) => JsBridge.Call(W, "clearInterval", id);
        public static int SetTimeout(Action fn, int ms) => JsBridge.Call<int>(W, "setTimeout", fn, ms);
        public static string Prompt(string message) => JsBridge.Call<string>(W, "prompt", message);
    }

    /// <summary>Script#'s Date. GetTime is an int, as the code assigns it to ints: it wraps, so
    /// differences still hold.</summary>
    public class Date
    {
        readonly double _ms;
        public Date() { _ms = JsBridge.CallPath<double>("Date.now"); }
        public static Date Now => new Date();
        /// <summary>
        /// In the browser getTime is the full millisecond count; here only its low 32 bits survive,
        /// so the absolute value differs even where differences between nearby times agree.
        /// </summary>
        public int GetTime() => unchecked((int)(long)_ms);
        public string ToUTCString() => DateTimeOffset.FromUnixTimeMilliseconds((long)_ms).ToString("r");
    }
}
