using System;
using System.Collections.Generic;
using System.Html;
using jQueryApi;
using NsbMath;
using ZendeNex;

namespace MagicWheel
{
    public class GearWorks
    {
        public const string Gear1 = "nsb/fw/images/gear118.png";
        public const string Gear2 = "nsb/fw/images/gear150.png";
        public const string Gear3 = "nsb/fw/images/gear159.png";
        public const string Gear4 = "nsb/fw/images/gear188.png";
        public const string Gear5 = "nsb/fw/images/gear317.png";

        private const string Css = @"
#Gear1 {
    position: absolute;
    top: -51px;
    left: 387px;
    z-index: -2000;
}
#Gear4 {
    position: absolute;
    top: 0px;
    left: 464px;
    z-index: -2000;
}
#Gear5 {
    position: absolute;
    top: 407px;
    left: 69px;
    z-index: -2000;
}

@keyframes spincw {
    from {transform:rotate(0deg);}
    to {transform:rotate(360deg);}
}
@keyframes spincc {
    from {transform:rotate(360deg);}
    to {transform:rotate(0deg);}
}

.spincw {
    animation-name: spincw;
    animation-iteration-count: infinite;
    animation-timing-function: linear;
}

.spincc {
    animation-name: spincc;
    animation-iteration-count: infinite;
    animation-timing-function: linear;
}

";

        public static void AddGears()
        {
        }

        public static void PutGear(string id, string url, int width)
        {
            string spintype;
            int sduration;

            // The sign of width only picks the spin direction, negative meaning counter-clockwise,
            // so it is stripped before the duration is worked out.
            spintype = width < 0 ? "spincc" : "spincw";
            width = Math.Abs(width);
            // Bigger gears turn more slowly: 188 px gives 10000 ms per turn, 94 px gives 5000 ms,
            // and integer division drops any fraction.
            sduration = width * 10000 / 188;
            // Any element already using this id is removed first, so calling this again replaces
            // the gear instead of adding a second one.
            jQuery.Select(id).Remove();

            // id is a selector whose first character is dropped to get the bare element id.
            jQueryObject d = jQuery.FromHtml("<img id='" +id.Substr(1)+ "' class='"
                                    +spintype+ " stylable' src='" +url+ "'/>");
            d.PrependTo(".WheelWheel").Hide().Bind("load", delegate(jQueryEvent e)
            {
                d.FadeIn(1500);
            });

            RotateGear(d, sduration);
        }

        public static void RotateGear(jQueryObject el, int ms)
        {
            string spintype;
            string duration;

            PrefixFree.AddStyleOnce(typeof(GearWorks).FullName, Css);
            // The direction is read from the class before the classes are cleared, so re-timing
            // keeps the spin direction.
            spintype = (el.GetAttribute("class") ?? "").IndexOf("spincc") >= 0 ? "spincc" : "spincw";
            duration = ms + "ms";
            el.RemoveClass("spincw spincc");
            el.CSS("-webkit-animation-duration", duration);
            el.CSS("-moz-animation-duration", duration);
            el.CSS("-ms-animation-duration", duration);
            el.CSS("animation-duration", duration);
            el.AddClass(spintype);
        }
    }
}
