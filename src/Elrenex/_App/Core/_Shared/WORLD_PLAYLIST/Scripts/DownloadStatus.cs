namespace Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts
{
    /// <summary>
    /// Where a song's download stands; None for a song the downloader does not know.
    /// </summary>
    public enum DownloadStatus
    {
        None,
        Queued,
        Downloading,
        Completed,
        Failed
    }
}
