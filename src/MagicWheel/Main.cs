/*
 * Bootstraps the wheel page from Main's static constructor. It reads a theme name from local
 * storage, and once the document is ready it adds that theme's stylesheet and body class. A second
 * ready handler injects the page CSS and shows a full-screen updating notice when Updating is set.
 * Otherwise it shows a loading message, sets the config paths and waits for config. After config
 * loads, it sets up the site toolbar, user events, pings and widgets when not offline, then starts
 * the wheel unless DontLoadWheel is set. It also reloads the page on login or logout and corrects
 * the scroll position for the toolbar.
 */
using System;
using System.Html;
using jQueryApi;
using PnxCommon;
using ZendeNex;
using TuneUp;

namespace MagicWheel
{
    public class Main
    {
        #region CSS
        private const string Css = @"
.instructions {
    font-family: 'Open Sans', Arial, sans-serif;
    line-height: 1.5;
}
.widget {
    font-family: 'Open Sans', Arial, sans-serif;
    line-height: 1.2;
    font-size: 1.14em;
}
.quotation {
    color: rgb(77, 77, 77);
    font-size: 1.15em;
    font-family: 'PT serif', serif;
    font-style: italic;
    line-height: 1.5;
}
.quotation:before {
    content: '\201C';
    position: relative;
    top: 12px;
    padding-right: 4px;
    font-size: 2.3em;
    line-height: .1;
}
.quotation:after {
    content: '\201D';
    position: relative;
    top: 12px;
    padding-right: 4px;
    font-size: 2.3em;
    line-height: .1;
}
.quoteBy {
    position: relative;
    float: right;
    top: -10px;
    padding-right: 3px;
}
.quoteBy:before {
    content: ' \2014 ';
}

@keyframes spincw {
    from {transform:rotate(0deg);}
    to {transform:rotate(360deg);}
}
@keyframes spincc {
    from {transform:rotate(360deg);}
    to {transform:rotate(0deg);}
}


/* Weebly Overrides */

p.instructions {
    font-size: .95em;
}
h3.instructions {
    font-size: 1.64em;
}

";
        #endregion
        public static bool IgnoreUserWhenSaving = true;
        private static bool Updating;

        // Dev settings that relax dev rules
        public static bool Dev;
        /// <summary>
        /// When true, config and site setup still run, but Wheel.StartWheel is skipped.
        /// </summary>
        public static bool DontLoadWheel;
        
        static Main()
        {
            // Read before the document is ready; with no stored "@Theme" value the name "default"
            // is used.
            string theme = (string)Window.LocalStorage.GetItem("@Theme") ?? "default";
            jQuery.OnDocumentReady(delegate
            {
                if (theme != "default")
                {
                    Element head = Document.GetElementsByTagName("head")[0];
                    Element el = Document.CreateElement("link");
                    el.SetField("type", "text/css");
                    el.SetField("rel", "stylesheet");
                    // The current time is added as a query value, so the browser fetches the theme
                    // stylesheet again on each load.
                    el.SetField("href", "nsb/themes/" + theme + ".css?_=" + Date.Now.GetTime());
                    el.SetField("media", "screen");
                    head.AppendChild(el);
                }

                Element body = Document.GetElementsByTagName("body")[0];
                // The theme name, including "default", is appended to the body's existing classes.
                body.SetField("className", body.GetField<string>("className") + " " + theme);
            });

            jQuery.OnDocumentReady(delegate
            {
                PrefixFree.AddStyleOnce(typeof(Main).FullName, Css);

                // While Updating is set, only the notice is shown and the rest of setup is
                // skipped, unless local storage holds "@God".
                if (Updating && !(bool)Storage.GetLocal("@God"))
                {
                    jQuery.FromHtml(@"<div style='
                                        position: absolute;
                                        top: 0;
                                        left: 0;
                                        right: 0;
                                        bottom: 0;
                                        color: black;
                                        background-color: white;
                                        padding: 50px;
                                        font-size: 65px;
                                        '>Updating Software<br><font size='-1'>Please try again shortly...</font></div>").AppendTo(Document.Body);
                    return;
                }
                // The loading message fills every .WheelInPage element until the wheel draws.
                jQuery.Select(".WheelInPage").Html("<center id='WheelLoadingMsg' style='font-size: 32px;margin:200px 50px 400px 50px;'>Loading...</center>");
                Project.Config.AppPath = "nsb/base/App";
                Project.Config.ImgPath2 = "nsb/base/images";
                Project.Config.SessionPath = "nsb/users";
                // Paths must be set before AfterConfig. In offline mode the callback skips site
                // setup and only starts the wheel.
                Project.Config.AfterConfig(delegate
                {
                    if (!Project.Config.Offline)
                    {
                        PnxSite.ConfigPage();
                        PnxSite.LoadToolbar();
                        PnxSite.InstallUserEvents();
                        // Dev is switched on for one fixed Facebook id or master id.
                        if (FbApi.Id == "FB_DEV_USER_ID_PLACEHOLDER" || Snsb.MasterId == "PX2" || Project.Config.Offline) Dev = true;
                        // The load ping is sent only when the path does not contain index.html.
                        if (Window.Location.Pathname.IndexOf("index.html") == -1)
                        {
                            My.Ping(My.KyLoadFwPage);
                        }
             
                        Memes.Load();
                        new TuWidget();
                    }
                    if (!DontLoadWheel) Wheel.StartWheel(null);
                });
                jQuery.Document.On("PxUserLoggedIn PxUserLoggedOut", delegate { BrowserUser.ReloadPage(); });

                // After a scroll-to-top event, the page scrolls up by the toolbar's height unless
                // the hider is shown, clamped at 0: a scroll top of 30 with a 50 px toolbar gives
                // 0.
                jQuery.Document.On("AfterScrollTopEv", delegate
                {
                    if (!Surface.HiderShown)
                        Dom.ScrollToPosAw(Await.AsyncAw, Math.Max(0, Dom.DocumentScrollTop() - jQuery.Select("#PnxToolWrapper").GetOuterHeight()));
                });
            });
        }
    }
}
