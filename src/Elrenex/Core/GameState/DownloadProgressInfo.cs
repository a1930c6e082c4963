namespace Elrenex.Core.GameState
{
    /// <summary>
    /// The total download progress of a session, as a loading screen shows it.
    /// </summary>
    public struct DownloadProgressInfo
    {
        public long TotalBytes;
        public long DownloadedBytes;
        public float Percent01;
        public float SpeedBytesPerSec;
        public int DebugTotalJobs;
        public int DebugPrefetchedJobs;
        public bool DebugAllSizesKnown;
        public string DebugJobSummary;
    }
}
