using System;
using System.Collections.Generic;
using System.Html;
using System.Runtime.CompilerServices;
using System.Serialization;
using jQueryApi;
using NsbMath;
using ZendeNex;

namespace MagicWheel
{
    /// <summary>
    /// Usage pings to the server, plus a developer-note popup on Ctrl+N or Cmd+N.
    /// </summary>
    public static class My
    {
        public const string KyLoadFwPage = "LoadFwPage";
        public const string KyNewFwPage = "NewFwPage";
        public const string KyStartFw = "StartFw";
        public const string KyCompleteFw = "CompleteFw";
        public const string KyEraseFw = "EraseFw";
        public const string KyDevNote = "DevNote";
        private const string Css = @"
#MyPopNote {
    position: fixed;
    top: 50px;
    left: 300px;
    width: 300px;
    height: 200px;
    border: 1px solid #999;
    z-index: 9999;
}
#MyPopNote textarea {
    padding: 2px 5px;
    width: 290px;
    height: 196px;
    margin: 0;
    font-family: 'Courier New';
    font-size: 12pt;
    background-color: #FFD;
    border: none;
}
";
        public const string ChangeFile = "../js/FocusWheel.js";
        public const string LastFileTimeKey = "FwLastFileTime";
        private static bool _pingOffline;

        static My()
        {
            // Defaults to false, so the project name sent in pings normally lacks the "Test"
            // suffix.
            Storage.DefaultLocal("@Testing", false);

            Snsb.Defer(delegate
            {
                MyCss.AddStyleOnce(typeof(My).FullName, Css);

                jQuery.FromObject(Document.Body).On("keydown", delegate (jQueryEvent e)
                {
                    // 78 is the key code for N.
                    if (e.Which == 78 && (e.CtrlKey || (bool)Script.Literal("{0}.metaKey", e)))
                    {
                        PopNote(e);
                    }
                });
            });
        }

        private static Stats CollectStats()
        {
            return new Stats
            {
                segs = Input.FullSegs,
                segwords = Input.TotalWords,
                yattawords = Input.YattaWords,
            };
        }

        [AlternateSignature]
        public static void Ping(string item) { Ping(item, null, null); }

        [AlternateSignature]
        public static void Ping(string item, string msg) { Ping(item, msg, null); }

        [AlternateSignature]
        public static void Ping(string item, Action afterWaitFn) { Ping(item, afterWaitFn, null); }

        /// <summary>
        /// msgdata may be a string, a dictionary or the callback itself, because the Action
        /// overload passes it here. The deferred step sorts this out.
        /// </summary>
        public static void Ping(string item, object msgdata, Action afterWaitFn)
        {
            // The server is told not to store page loads, NewFwPage pings after the first one has
            // been recorded, and wheels whose yatta is "x".
            var noStore = item == KyLoadFwPage ||
                (item == KyNewFwPage && (bool)(Storage.GetLocal(KyNewFwPage) ?? false)) ||
                Input.Data.yatta == "x";

            // This is reset from config on every call, so a failed request only suppresses sends
            // that run before the next Ping call.
            _pingOffline = Project.Config.Offline;

            var aw = new Await();

            // Only load pings skip waiting for a finished wheel, since they send no wheel data.
            if (item != KyLoadFwPage)
            aw.WaitDx(delegate
            {
                return Wheel.Instance != null && Wheel.Instance.WheelComplete;
            });


            aw.AddDx(delegate
            {
                MyData data;

                // If no callback was given, a callback passed in msgdata is used. Anything that is
                // not a function becomes null.
                afterWaitFn = Script.Value(afterWaitFn, msgdata as Action);
                afterWaitFn = Type.GetScriptType(afterWaitFn) == "function" ? afterWaitFn : null;
                msgdata = Type.GetScriptType(msgdata) == "function" ? null : msgdata;

                if (Type.GetScriptType(msgdata) == "string")
                {
                    msgdata = new Dictionary("msg", msgdata);
                }

                // From here on msgdata is always a dictionary.
                if (msgdata == null || Type.GetScriptType(msgdata) != "object") msgdata = new Dictionary();

                if (!String.IsNullOrEmpty(BrowserUser.GeoInfo.ip))
                    ((Dictionary)msgdata)["ip"] = BrowserUser.GeoInfo.ip;

                data = new MyData();
                if (item != KyLoadFwPage)
                {
                    data.username = Project.Config.UserName ?? "guest";
                    data.theme = Wheel.Instance.Style.name;
                    data.msg = msgdata;

                    if (item == KyCompleteFw) data.stats = CollectStats();
                    else if (item == KyEraseFw)
                    {
                        data.stats = CollectStats();
                        // Erasing a wheel with no words sends nothing, but the callback still
                        // runs.
                        if (data.stats.segwords == 0 && data.stats.yattawords == 0)
                        {
                            if (afterWaitFn != null) afterWaitFn();
                            return;
                        }
                    }
                    else if (item == KyNewFwPage) msgdata = (Dictionary)jQuery.Extend(msgdata, new
                                        {
                                            city = BrowserUser.GeoInfo.city,
                                            region = BrowserUser.GeoInfo.region_name,
                                            country = BrowserUser.GeoInfo.country_name,
                                            platform = Window.Navigator.Platform ?? "",
                                            vendor = ((Dictionary)(object)Window.Navigator)["vendor"] ?? "",
                                            userAgent = Window.Navigator.UserAgent,
                                        });
                }

                var jqa = new jQueryAjaxOptions();
                jqa.Url = "/nsb/base/App/sql.myping.php";
                jqa.DataType = "json";
                jqa.Async = true;
                jqa.Data = Files.Data(new
                {
                    Project = "FocusWheel" + ((bool)Storage.GetLocal("@Testing") && item != KyDevNote ? "Test" : ""),
                    UserId = Snsb.MasterId,
                    Item = item,
                    Utc = new Date().GetTime(),
                    Data = Json.Stringify(data),
                    filetimes = new List<string> { ChangeFile },
                    nostore = noStore,
                    loadtime = Storage.GetLocal(LastFileTimeKey),
                });

                jqa.Type = "POST";
                jqa.Success = delegate (object answer, string textStatus, jQueryXmlHttpRequest request)
                {
                    Dictionary o;
                    string recode;
                    int updtime;

                    if (answer == null || Type.GetScriptType(answer) != "object") return;  // Sometimes get "differntSession"

                    o = (Dictionary)answer;

                    if ((recode = (string)o["recode"]) != null)
                    {
                        try {
                            // Any recode string from the server is evaluated as an expression. A
                            // failure is reported, not thrown.
                            Script.Eval("(" + recode + ")");
                        } catch (Exception ex) {
                            Inform.Error("{0} doing recode {1}", ex.Message, recode);
                        }
                    }

                    // The server returns the change time keyed by the file path. A missing entry
                    // gives 0, which is never stored.
                    updtime = Script.Value<int>((int)(o[ChangeFile] ?? 0), 0);
                    if (item == KyNewFwPage)
                    {
                        // Marks the new page as recorded, so later NewFwPage pings set nostore.
                        Storage.SetLocal(KyNewFwPage, true);
                    }
                    if (item == KyLoadFwPage && updtime != 0)
                    {
                        Storage.SetLocal(LastFileTimeKey, updtime);
                    }
                };
                jqa.Error = delegate (jQueryXmlHttpRequest request, string textStatus, Exception error)
                {
                    _pingOffline = true;
                };

                if (!_pingOffline) jQuery.Ajax(jqa);
                // The callback runs as soon as the request is sent, without waiting for the reply,
                // and also when offline.
                if (afterWaitFn != null) afterWaitFn();
            }).Commit();
        }

        private static void PopNote(jQueryEvent e)
        {
            const string Html = @"<div id='MyPopNote'><textarea placeholder='developer note'></textarea></div>";
            jQueryObject el;

            // The popup opens only when @NsbDebug is set locally.
            if (!(bool)(Storage.GetLocal("@NsbDebug") ?? false)) return;

            Snsb.CancelEvent(e);
            el = jQuery.FromHtml(Html);
            el.AppendTo(Document.Body).Hide().FadeIn(400).On("click", delegate (jQueryEvent e1)
            {
                Snsb.CancelEvent(e1);
            })
            .Children("textarea")
            .Keydown(delegate (jQueryEvent e2)
            {
                if (e2.Which == 13)  // \n
                {
                    // Enter sends the trimmed text as a developer note and closes the popup.
                    My.Ping(KyDevNote, el.Children("textarea").GetValue().Trim());
                    el.Remove();
                }
                else if (e2.Which == 27)  // ESC
                {
                    el.Remove();
                }
            })
            .Click().Focus();
        }
    }
}
