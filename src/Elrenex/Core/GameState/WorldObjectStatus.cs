namespace Elrenex.Core.GameState
{
    /// <summary>
    /// The stages of a world object's job, in order: code compares them with &lt; and &gt;=, so a
    /// failed download sits below DOWNLOADING and both spawn results at or above DOWNLOADED.
    /// </summary>
    public enum WorldObjectStatus
    {
        NONE,
        DOWNLOAD_FAILED,
        DOWNLOADING,
        DOWNLOADED,
        SPAWN_FAILED,
        SPAWNED
    }
}
