// Stand-in for Script#'s jQuery UI binding (jQueryApi.UI, .Widgets, .Interactions). As in
// JavaScript, the plugin objects are the jQuery object itself; option objects are plain script
// objects built from name/value pairs.
global using PositionObject = jQueryApi.jQueryObject;
global using ButtonObject = jQueryApi.jQueryObject;
global using DialogObject = jQueryApi.jQueryObject;
global using DraggableObject = jQueryApi.jQueryObject;
global using DroppableObject = jQueryApi.jQueryObject;
global using AccordionObject = jQueryApi.jQueryObject;
using System.Html;
using System.Runtime.InteropServices.JavaScript;
using jQueryApi.UI;
using jQueryApi.UI.Interactions;
using jQueryApi.UI.Widgets;

namespace jQueryApi
{
    public partial class jQueryObject
    {
        public jQueryObject Position(PositionOptions o) => J("position", o);
        public jQueryObject Draggable(DraggableOptions o) => J("draggable", o);
        public jQueryObject Droppable(DroppableOptions o) => J("droppable", o);
        public jQueryObject Button() => J("button");
        public object Button(ButtonMethod m) => JsBridge.Call(Js, "button", m);
        public jQueryObject Accordion() => J("accordion");
        public object Accordion(AccordionMethod m, object option, object value) => JsBridge.Call(Js, "accordion", m, option, value);
        public jQueryObject Dialog(DialogOptions o) => J("dialog", o);
        public object Dialog(DialogMethod m) => JsBridge.Call(Js, "dialog", m);
    }
}

namespace jQueryApi.UI
{
    public delegate void jQueryUIEventHandler<T>(jQueryEvent e, T ui);
    public class PositionOptions : System.Collections.Dictionary { public PositionOptions(params object[] p) : base(p) { } }
}

namespace jQueryApi.UI.Interactions
{
    public class DraggableOptions : System.Collections.Dictionary { public DraggableOptions(params object[] p) : base(p) { } }
    public class DroppableOptions : System.Collections.Dictionary { public DroppableOptions(params object[] p) : base(p) { } }
    public class DropEvent
    {
        public jQueryObject Draggable;
        /// <summary>
        /// Only draggable is read from the ui object; jQuery UI also passes helper, position and
        /// offset, which this stub drops.
        /// </summary>
        public DropEvent(JSObject js) { Draggable = JsBridge.Get<jQueryObject>(js, "draggable"); }
    }
}

namespace jQueryApi.UI.Widgets
{
    public class DialogOptions : System.Collections.Dictionary { public DialogOptions(params object[] p) : base(p) { } }
    public enum DialogOption { Title, Width, Modal, DialogClass, Position, Show, Hide, Buttons }
    public enum DialogEvents { Close }
    public enum DialogMethod { Close, Destroy }
    public enum AccordionMethod { Option }
    public enum AccordionOption { Active }
    public enum ButtonMethod { Disable }
}
