namespace Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts
{
    /// <summary>
    /// How playback goes on when a song ends. The values travel as ints over the network
    /// (NetworkAudioManager.RepeatModeVal): its default 2 plays on through the list, as the local
    /// player's default does, and 1 is the looping mode (LoopPlaylist).
    /// </summary>
    public enum RepeatMode
    {
        None = 0,
        RepeatOne = 1,
        RepeatAll = 2
    }
}
