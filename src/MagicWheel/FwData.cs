using System.Collections.Generic;

namespace MagicWheel
{
    /// <summary>
    /// A wheel's text as it is saved: the starting text (were), the centre statement (yatta), one
    /// entry per slice, who saved it and when. Extra named values go into more, so they are saved
    /// and reloaded with the rest.
    /// </summary>
    public class FwData
    {
        public string were, yatta, fbid, uid, keytypename, date, name;
        public List<string> segs = new List<string>();
        public bool hideSegSelect;
        public Dictionary more = new Dictionary();

        /// <summary>
        /// Replaces the slices with n empty ones.
        /// </summary>
        public FwData SetSegs(int n)
        {
            segs = new List<string>();
            for (var i = 0; i < n; i++) segs.Add("");
            return this;
        }

        public object GetMore(string key)
        {
            return more[key];
        }

        public void SetMore(string key, object value)
        {
            more[key] = value;
        }
    }
}
