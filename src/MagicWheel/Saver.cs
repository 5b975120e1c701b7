using System.Collections.Generic;
using System.Html;
using ZendeNex;

namespace MagicWheel
{
    public static class Saver
    {
        private const string WheelKeyName = "SavedWheels";

        private static void SaveToBrowser(SqlThingData td)
        {
            // Every saved wheel goes into one local list. Nothing is removed here, so the list
            // grows with each save.
            var thingList = (List<FwData>)Storage.GetLocal(WheelKeyName) ?? new List<FwData>();
            var fd = (FwData)td.thing;

            // Anonymous and yatta-snapshot wheels are never kept in the browser.
            if (fd.were == "a" || fd.were == "x") return;  // anonymous or yatta the snapshot

            fd.date = Date.Now.ToUTCString();
            fd.name = fd.yatta;
            thingList.Add(fd);
            Storage.SetLocal(WheelKeyName, thingList);
        }

        public static void SaveAsThing(string wheelType)
        {
            string mid;
            SqlThingData td;

            BrowserUser.GetTopSession();
            // Uses the master id for Px users, then a valid Facebook id, then "anonymous". This is
            // written back to MasterId before uid is read from it.
            mid = Snsb.IsPxUser ? Snsb.MasterId : null;
            if (mid == null)
            {
                mid = FbApi.IsFbId(FbApi.Id) ? FbApi.Id : null;
                if (mid == null)
                {
                    mid = "anonymous";
                }
            }
            Snsb.MasterId = mid;

            Input.Data.fbid = FbApi.Id;
            Input.Data.uid = Snsb.MasterId;

            td = new SqlThingData();
            td.topic = "/Pnx/MagicWheel/" + wheelType;
            td.thing = Input.Data;
            td.secret = false;
            td.userId = Input.Data.uid;

            SaveToBrowser(td);

            SqlThings.IgnoreSessionLock = true;
            SqlThings.StoreThingAw(Await.AsyncAw, td);
        }
    }
}
