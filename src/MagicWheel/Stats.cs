namespace MagicWheel
{
    /// <summary>
    /// Word and segment counts sent with CompleteFw and EraseFw pings.
    /// </summary>
    public class Stats
    {
        public int segs;
        public int segwords;
        public int yattawords;
    }
}
