namespace Elrenex.Core.GameState
{
    /// <summary>
    /// One download (and spawn) job as the processing managers track it, keyed by its JobID.
    /// </summary>
    public class ProcessingJob
    {
        public string JobID;
        public string JobName;
        public string CatalogAlias;
        public string AddressableKey;
        public string DownloadSizeKey;
        public WorldObjectStatus Status;
        public float Progress01;
        public string percent;
        public bool SizePrefetched;
        public bool CountInDownloadTotal;
        public long TotalBytes;
        public long RemainingDownloadBytes;
    }
}
