// Stand-in for the maker's NsbMath library: the canvas (Canvas, Ctx) over the page's real 2D
// canvas context, the trigonometry helpers, the text box Cpt and ArcText2.
using System.Html;
using System.Runtime.InteropServices.JavaScript;

namespace NsbMath
{
    public class Canvas : Element
    {
        public Canvas(JSObject js) : base(js) { }
        public Ctx getContext(string kind) => new Ctx(JsBridge.Call<JSObject>(Js, "getContext", kind));
    }

    public class CtxCanvas
    {
        readonly JSObject _js;
        public CtxCanvas(JSObject js) { _js = js; }
        public int width => JsBridge.Get<int>(_js, "width");
        public int height => JsBridge.Get<int>(_js, "height");
    }

    /// <summary>The 2D context, with the lower-case names of the canvas API.</summary>
    public class Ctx : IJsWrapper
    {
        public JSObject Js { get; }
        public Ctx(JSObject js) { Js = js; }
        public CtxCanvas canvas => new CtxCanvas(JsBridge.Get<JSObject>(Js, "canvas"));
        public object fillStyle { get => JsBridge.Get(Js, "fillStyle"); set => JsBridge.Set(Js, "fillStyle", value); }
        public string strokeStyle { get => JsBridge.Get<string>(Js, "strokeStyle"); set => JsBridge.Set(Js, "strokeStyle", value); }
        public int lineWidth { get => JsBridge.Get<int>(Js, "lineWidth"); set => JsBridge.Set(Js, "lineWidth", value); }
        public void arc(double x, double y, double r, double a1, double a2) => JsBridge.Call(Js, "arc", x, y, r, a1, a2);
        public void beginPath() => JsBridge.Call(Js, "beginPath");
        public void closePath() => JsBridge.Call(Js, "closePath");
        public void moveTo(double x, double y) => JsBridge.Call(Js, "moveTo", x, y);
        public void lineTo(double x, double y) => JsBridge.Call(Js, "lineTo", x, y);
        public void fill() => JsBridge.Call(Js, "fill");
        public void stroke() => JsBridge.Call(Js, "stroke");
        public void save() => JsBridge.Call(Js, "save");
        public void restore() => JsBridge.Call(Js, "restore");
        public void clearRect(int x, int y, int w, int h) => JsBridge.Call(Js, "clearRect", x, y, w, h);
        public void setTransform(int a, int b, int c, int d, int e, int f) => JsBridge.Call(Js, "setTransform", a, b, c, d, e, f);
        public string font { get => JsBridge.Get<string>(Js, "font"); set => JsBridge.Set(Js, "font", value); }
        public void fillText(string s, double x, double y) => JsBridge.Call(Js, "fillText", s, x, y);
        public void translate(double x, double y) => JsBridge.Call(Js, "translate", x, y);
        public void rotate(double a) => JsBridge.Call(Js, "rotate", a);
        /// <summary>The width of s (measureText(s).width).</summary>
        public double measureText(string s) => JsBridge.Get<double>(JsBridge.Call<JSObject>(Js, "measureText", s), "width");
        public Gradient createRadialGradient(double x0, double y0, double r0, double x1, double y1, double r1) =>
            new Gradient(JsBridge.Call<JSObject>(Js, "createRadialGradient", x0, y0, r0, x1, y1, r1));
        /// <summary>A canvas gradient, usable as fillStyle.</summary>
        public class Gradient : IJsWrapper
        {
            public JSObject Js { get; }
            public Gradient(JSObject js) { Js = js; }
            public void addColorStop(double offset, string color) => JsBridge.Call(Js, "addColorStop", offset, color);
        }
    }

    public static class Trig
    {
        public static double ToRadians(this double deg) => deg * Math.PI / 180;
        public static double ToRadians(this int deg) => deg * Math.PI / 180;

        /// <summary>The angle of (x, y), y up, in degrees 0..360.</summary>
        public static double ToAngle(this int x, int y)
        {
            var a = Math.Atan2(y, x) * 180 / Math.PI;
            return a < 0 ? a + 360 : a;
        }
    }

    /// <summary>A text box at (x, y) of width w and height h on the circle of radius r; l is its
    /// CSS top and t its CSS left.</summary>
    public class Cpt
    {
        public double l, t, w, h;
        public int r;

        public Cpt(double x, double y, double w, double h, int r)
        {
            l = y;
            t = x;
            this.w = w;
            this.h = h;
            this.r = r;
        }
    }

    /// <summary>Writes lines of text along arcs around (cx, cy) on the canvas.</summary>
    public class ArcText2
    {
        readonly Ctx _ctx;
        readonly int _cx, _cy, _fontSize;
        readonly string _color;

        public ArcText2(Ctx ctx, int cx, int cy, int fontSize, int lineHeight, string color)
        {
            _ctx = ctx;
            _cx = cx;
            _cy = cy;
            _fontSize = fontSize;
            _color = color;
        }

        /// <summary>Centres text on the arc from startDeg to endDeg (degrees clockwise from 12 o'clock,
        /// as its caller counts slices) with its baseline on radius, letters upright outward, read
        /// clockwise.</summary>
        public void PrintLine(string text, double startDeg, double endDeg, int radius)
        {
            _ctx.font = _fontSize + "px sans-serif";
            _ctx.fillStyle = _color;
            var a = ((startDeg + endDeg) / 2 - 90).ToRadians() - _ctx.measureText(text) / radius / 2;
            foreach (var c in text)
            {
                var half = _ctx.measureText(c.ToString()) / radius / 2;
                a += half;
                _ctx.save();
                _ctx.translate(_cx + radius * Math.Cos(a), _cy + radius * Math.Sin(a));
                _ctx.rotate(a + Math.PI / 2);
                _ctx.fillText(c.ToString(), -half * radius, 0);
                _ctx.restore();
                a += half;
            }
        }
    }
}
