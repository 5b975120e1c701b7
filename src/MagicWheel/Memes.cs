using jQueryApi;
using TuneUp;
using ZendeNex;

namespace MagicWheel
{
    /// <summary>
    /// The memes of the running tune-up step, shown beside the wheel. Steps marked noMeme, and
    /// pages with no running session, show none.
    /// </summary>
    public static class Memes
    {
        private const string Css = @"
#Memes {
    position: absolute;
    top: 0;
    left: 100%;
    width: 180px;
    margin-left: 20px;
}
#Memes img {
    display: block;
    width: 100%;
    margin: 0 0 10px 0;
}
";

        public static void Load()
        {
            Reshow();
        }

        /// <summary>
        /// Waits for the wheel, which a rebuild replaces, then shows the memes in its outer box.
        /// </summary>
        public static void Reshow()
        {
            Wheel.AfterWheel(delegate
            {
                jQuery.Select("#Memes").Remove();
                var tu = TuWidget.Instance;
                if (tu == null || !tu.Data.started || tu.Data.done) return;
                var step = tu.Data.CurrentStep;
                if (step.noMeme || step.memes == null) return;
                MyCss.AddStyleOnce(typeof(Memes).FullName, Css);
                var box = jQuery.FromHtml("<div id='Memes'/>").AppendTo(Wheel.Instance.FwOuterEl);
                foreach (var meme in step.memes)
                {
                    jQuery.FromHtml("<img/>").Attribute("src", "nsb/fw/memes/" + meme).AppendTo(box);
                }
            });
        }
    }
}
