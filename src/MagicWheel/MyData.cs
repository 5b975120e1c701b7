namespace MagicWheel
{
    /// <summary>
    /// Serialized into the ping's Data field. It is left empty for LoadFwPage pings.
    /// </summary>
    public class MyData
    {
        public object msg;
        public Stats stats;
        public string theme;
        public string username;
    }
}
