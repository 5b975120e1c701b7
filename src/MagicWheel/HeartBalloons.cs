using System;
using System.Collections.Generic;
using System.Html;
using System.Runtime.CompilerServices;
using jQueryApi;
using NsbMath;
using ZendeNex;

namespace MagicWheel
{
    /// <summary>
    /// Heart images placed around the wheel, one per non-empty segment, and recoloured by segment
    /// number.
    /// </summary>
    public class HeartBalloons
    {
        private const string Css = @"
#OuterHearts {
    position: absolute;
    top: -38px;
    left: 0px;
    width: 100%;
    height: 650px;
    overflow: visible;
}
.InnerHearts {
    position: relative;
    width: 100%;
    height: 700px;
}
.ImgBalloon {
    position: absolute;
    width: 35px;
    height: 35px;
    z-index: 999;
}
img.PreLoad {
    position: absolute;
    top: -10000px;
    left: -10000px;
    width: 1px;
    height: 1px;
}
img.Spinner32 {
    position: absolute;
    width: 32px;
    height: 32px;
    border: none;
    z-index: 999;
}
";
        private const string Html = @"
<div id='OuterHearts'><div class='InnerHearts'></div></div>
";
        private const string HeartImg = "nsb/fw/images/heart.png";
        private const string HeartImg2 = "nsb/fw/images/heart2.png";
        private const string SpinnerImg = "nsb/fw/images/spinner32.gif";
        public static jQueryObject BalloonsEl;
        /// <summary>
        /// AddOne picks an entry by segment index, so this list covers segments 0 to 11 only.
        /// </summary>
        private readonly List<string> _easings = new List<string>
        {
            "easeOutQuint",
            "easeOutQuint",
            "easeOutQuint",
            "easeOutExpo",
            "easeOutExpo",
            "easeOutExpo",
            "easeOutBack",
            "easeOutBack",
            "easeOutBack",
            "easeInOutBack",
            "easeInOutBack",
            "easeOutElastic",
        };
        /// <summary>
        /// Static, so the off-screen preload images are added once per page, not once per instance.
        /// </summary>
        private static bool _preloaded;

        public HeartBalloons()
        {
            MyCss.AddStyleOnce(typeof(HeartBalloons).FullName, Css);

            if (!_preloaded)
            {
                jQuery.FromHtml("<img class='PreLoad'/>").Attribute("src", HeartImg).AppendTo(Document.Body);
                jQuery.FromHtml("<img class='PreLoad'/>").Attribute("src", SpinnerImg).AppendTo(Document.Body);
                _preloaded = true;
            }
        }

        public HeartBalloons AppendTo(jQueryObject toEl)
        {
            // BalloonsEl is static, so only one heart container exists and a later AppendTo
            // replaces an earlier one.
            if (BalloonsEl != null) BalloonsEl.Remove();
            BalloonsEl = jQuery.FromHtml(Html);
            BalloonsEl.AppendTo(toEl);
            return this;
        }

        public void ReHeart()
        {
            List<string> segs;
            int i;

            segs = Input.Data.segs;
            i = 0;

            // i counts empty segments too, so each balloon index matches its segment position.
            foreach (string text in segs)
            {
                if (!Snsb.IsEmpty(text)) AddOne(i);
                i++;
            }
        }

        [AlternateSignature]
        public void AddOne(int seg) { AddOne(seg, null); }

        public static jQueryObject Spinner()
        {
            return jQuery.FromHtml("<img class='Spinner32' width='32' height='32'/>")
            .Attribute("src", SpinnerImg)
            .AppendTo("body");
        }

        public static void SpinnerOff()
        {
            jQuery.Select("img.Spinner32").Remove();
        }

        public void AddOne(int seg, Action fn)
        {
            fn = fn ?? delegate { };

            Snsb.Defer(delegate
            {
                string easing;
                double rad, tl, tt;
                jQueryObject balloon;

                easing = _easings[seg];

                // Clear hides this container while it fades, so it is made visible again before
                // adding.
                jQuery.Select("div.InnerHearts").Show();

                // Because of the 180 minus angle, left follows the cosine of the angle and top
                // moves up as the sine grows. At 0 degrees, left is Cx plus radius plus 18, minus
                // 26.
                rad = Trig.ToRadians(180 - Wheel.Instance.SegmentToDeg(seg));
                tl = Wheel.Instance.Cx - 26 - (Wheel.Instance.Wp.Radius + 18) * Math.Cos(rad);
                tt = Wheel.Instance.Cy + 12 - (Wheel.Instance.Wp.Radius + 18) * Math.Sin(rad);

                // The balloon starts at the wheel centre, and the animation carries it out to tl
                // and tt.
                balloon = jQuery.FromHtml("<img class='ImgBalloon stylable'/>").AppendTo("div.InnerHearts")
                            .CSS(new
                            {
                                top = Wheel.Instance.Cy,
                                left = Wheel.Instance.Cx,
                            })
                            .Attribute("src", HeartImg)
                            .Data("seg", seg);

                if (Wheel.Instance.Wp.OnHeartClick != null)
                {
                    balloon.Click(delegate (jQueryEvent e)
                    {
                        // The segment comes back from the clicked element's data, not from the
                        // closure.
                        Wheel.Instance.Wp.OnHeartClick(
                            (int)jQuery.FromElement(e.Target).GetDataValue("seg"));
                    });
                }

                if (Wheel.Instance.Style.bAw) balloon.AddClass("desaturate");

                // Integer arithmetic: with 12 segments, seg 3 gives 3*360/12 - 3 = 87 degrees.
                var rc = seg*360/Wheel.Instance.Wp.Segs - 3;
                AnimateRotate.ARotate(balloon, rc, new
                {
                    duration = 1200,
                    easing,
                    complete = fn,
                    extra = new
                    {
                        top = tt,
                        left = tl,
                    }
                }, rc -180);
            });
        }

        public void RedUp(int seg)
        {
            jQuery.Select("img.ImgBalloon").Each(delegate(int i, Element domEl)
            {
                jQueryObject balloon;
                int balloonSeg;

                balloon = jQuery.FromElement(domEl);
                balloonSeg = (int)balloon.GetDataValue("seg");

                // Segments up to seg get HeartImg and later ones get HeartImg2. Hilite below does
                // the reverse.
                if (balloonSeg <= seg)
                {
                    balloon.Attribute("src", HeartImg);
                }
                else
                {
                    balloon.Attribute("src", HeartImg2);
                }
            });
        }

        public void Hilite(int seg)
        {
            jQuery.Select("img.ImgBalloon").Each(delegate (int i, Element domEl)
            {
                jQueryObject balloon;
                int balloonSeg;

                balloon = jQuery.FromElement(domEl);
                balloonSeg = (int)balloon.GetDataValue("seg");

                if (balloonSeg <= seg)
                {
                    balloon.Attribute("src", HeartImg2);
                }
                else
                {
                    balloon.Attribute("src", HeartImg);
                }
            });
        }

        public void Clear()
        {
            jQuery.Select("div.InnerHearts").FadeOut(1800, delegate
            {
                // After the fade the container is emptied and shown again, so new balloons are
                // visible.
                jQuery.Select("div.InnerHearts").Empty().Show();
            });
        }
    }
}
