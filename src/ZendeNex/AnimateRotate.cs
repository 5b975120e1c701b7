using System.Html;
using jQueryApi;

namespace ZendeNex
{
    public static class AnimateRotate
    {
        /// <summary>Turns el from `from` to deg degrees with jQuery's animate and options duration,
        /// easing and complete, animating the CSS in options.extra along. The angle runs as the
        /// element property aRot, which the step writes into the transform.</summary>
        public static jQueryObject ARotate(this jQueryObject el, double deg, object options, double from)
        {
            JsBridge.Literal(@"(function (el, deg, o, from) {
    var props = jQuery.extend({ aRot: deg }, o.extra);
    delete o.extra;
    o.step = function (now, fx) { if (fx.prop == 'aRot') fx.elem.style.transform = 'rotate(' + now + 'deg)'; };
    el.each(function () { this.aRot = from; }).animate(props, o);
})({0}, {1}, {2}, {3})", el, deg, options, from);
            return el;
        }
    }

    public static class BendPlugin
    {
        /// <summary>Bends el's text along a circle of options["radius"] px (the page's CircleType).
        /// CircleType measures the letters on screen, so rotated parents (the slice) are unturned meanwhile.</summary>
        public static jQueryObject Bend(this jQueryObject el, Dictionary options)
        {
            JsBridge.Literal(@"(function (e, r) {
    var t = [], p;
    for (p = e; p; p = p.parentElement) if (p.style.transform) { t.push([p, p.style.transform]); p.style.transform = 'none'; }
    new CircleType(e).radius(r);
    t.forEach(function (x) { x[0].style.transform = x[1]; });
})({0}, {1})", el[0], options["radius"]);
            return el;
        }
    }
}
