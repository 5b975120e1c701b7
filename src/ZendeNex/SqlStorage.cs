using System;
using System.Serialization;
using jQueryApi;
using ZendeNex.MachineContainer;

namespace ZendeNex.MachineContainer
{
    /// <summary>This browser, by a random id kept in localStorage.</summary>
    public class BrowserType
    {
        public string id;
    }
}

namespace ZendeNex
{
    /// <summary>Topics (named values) kept on the server. A topic saved with the browser flag is
    /// kept for this browser alone (by BrowserId).</summary>
    public static class SqlStorage
    {
        const string BrowserKey = "@BrowserId";
        public static BrowserType BrowserId = (BrowserType)Storage.GetLocal(BrowserKey) ?? NewBrowser();

        static BrowserType NewBrowser()
        {
            var b = new BrowserType { id = Guid.NewGuid().ToString("N") };
            Storage.SetLocal(BrowserKey, b);
            return b;
        }

        /// <summary>Posts the request as JSON; done gets the answer, or null when the request failed.</summary>
        internal static void Post(Dictionary request, Action<Dictionary> done)
        {
            jQuery.Ajax(new jQueryAjaxOptions
            {
                Url = "/nsb/base/App/sql.storage.php",
                Type = "POST",
                DataType = "json",
                ContentType = "application/json",
                Data = Json.Stringify(request),
                Success = (d, s, x) => done(d as Dictionary),
                Error = (x, s, e) => done(null),
            });
        }

        /// <summary>The request of the name/value pairs; with the browser flag it names this browser too.</summary>
        static Dictionary Request(bool browser, params object[] pairs)
        {
            var r = new Dictionary(pairs);
            if (browser) r["browser"] = BrowserId.id;
            return r;
        }

        public static void SaveTopic(string topic, object data) { SaveTopic(topic, data, false); }

        public static void SaveTopic(string topic, object data, bool browser)
        {
            Post(Request(browser, "op", "save", "topic", topic, "data", data), d => { });
        }

        public static void LoadTopicAw(Await aw, string topic, Type type) { LoadTopicAw(aw, topic, type, false); }

        /// <summary>aw.Result = the topic read back as type; a new one when it is absent or the load failed.</summary>
        public static void LoadTopicAw(Await aw, string topic, Type type, bool browser)
        {
            Post(Request(browser, "op", "load", "topic", topic), d =>
            {
                var data = d == null ? null : d["data"];
                aw.Result = data == null ? Activator.CreateInstance(type) : Json.ParseAs(Json.Stringify(data), type);
                aw.Done();
            });
        }

        public static void RemoveTopicAw(Await aw, string topic, bool browser)
        {
            Post(Request(browser, "op", "remove", "topic", topic), d => aw.Done());
        }
    }

    public class SqlThingData
    {
        public string topic, userId;
        public object thing;
        public bool secret;
    }

    /// <summary>Things (stored values the server numbers) kept on the server.</summary>
    public static class SqlThings
    {
        public static bool IgnoreSessionLock;

        /// <summary>aw.Result = the thing's id (null when the request failed).</summary>
        public static void StoreThingAw(Await aw, SqlThingData td)
        {
            SqlStorage.Post(new Dictionary("op", "store", "thing", td), d =>
            {
                aw.Result = d == null ? null : d["id"];
                aw.Done();
            });
        }

        public static void StoreIdTopicAw(Await aw, string topic, object data, bool secret)
        {
            StoreThingAw(aw, new SqlThingData { topic = topic, thing = data, secret = secret, userId = Snsb.MasterId });
        }
    }
}
