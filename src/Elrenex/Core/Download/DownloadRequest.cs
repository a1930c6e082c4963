namespace Elrenex.Core.Download
{
    /// <summary>
    /// What a download job fetches.
    /// </summary>
    public abstract class DownloadRequest
    {
        public abstract string Name { get; }
    }
}
