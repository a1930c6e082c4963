using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts;
using Elrenex._App.Core.Shared.USER_HOME.Scripts;
using Elrenex.Core.GameState;
using Xunit;

namespace Elrenex.Tests.Music
{
    public class PlaylistTests
    {
        [Fact]
        public void JoiningAWorldLoadsItsPlaylistDownloadsItAndAutoplaysTheFirstSong()
        {
            using var world = new MusicWorld();
            var timelines = new List<(string, float)>();
            System.Action<string, float> onTimeline = (id, length) => timelines.Add((id, length));
            PlaylistDataStorage.OnTimelineDataLoaded += onTimeline;
            try
            {
                // the world's components may be set up before the playlist reply comes back
                MusicWorld.Raise(typeof(Elrenex.Features.Client.Runner.JoinWorldRequester), "OnSendJoinWorldSuccess", "w1");
                MusicWorld.Raise(typeof(ProcessingManagerForComponent), "OnAllComponentSetupDone");
                MusicWorld.Wait(() => world.Storage.MusicPlayer != null);
                world.Storage.SetPlaybackSetting(new PlaybackSettingData { world_id = "w1", autoplay = true });
                MusicWorld.Wait(() => world.Source.isPlaying);

                var request = world.Backend.Requests.First(r => r.Path.EndsWith("/playlists"));
                Assert.Equal("unity-token", request.Headers["X-Unity-Token"]);
                Assert.Equal(new[] { "WorldMusicPlayer", "Downloader" }, Enumerable.Range(0, 2).Select(i => world.Storage.transform.GetChild(i).name));
                Assert.Equal("s1", world.Player.CurrentSongId);
                Assert.Equal(4f, world.Source.clip.length, 2);

                MusicWorld.Wait(() => world.Storage.Downloader.GetStatusForSong("s3") == DownloadStatus.Failed && timelines.Count == 1);
                Assert.Equal(DownloadStatus.Completed, world.Storage.Downloader.GetStatusForSong("s2"));
                Assert.True(File.Exists(Path.Combine(world.Storage.SavePath, "p1", "two.wav")));
                Assert.Equal(("s1", 4f), timelines[0]);
                Assert.True(File.Exists(world.Storage.WorldPlayList[0].songs[0].timeline_metadata.downloadedPath));

                Assert.Equal("p1", world.Storage.AddNewSong(new SongData { id = "s4", name = "Pushed", resource_key = "k2" }));
                Assert.Equal(4, world.Storage.WorldPlayList[0].songs.Count);
                MusicWorld.Wait(() => world.Storage.Downloader.GetStatusForSong("s4") == DownloadStatus.Completed);

                MusicWorld.Raise(typeof(UserHomeLoader), "OnJoinUserHome");
                Assert.Empty(world.Storage.WorldPlayList);
                Assert.Null(world.Storage.MusicPlayer);

                // settings and world setup may both come before the playlist reply
                MusicWorld.Raise(typeof(Elrenex.Features.Client.Runner.JoinWorldRequester), "OnSendJoinWorldSuccess", "w1");
                world.Storage.SetPlaybackSetting(new PlaybackSettingData { world_id = "w1", autoplay = true });
                MusicWorld.Raise(typeof(ProcessingManagerForComponent), "OnAllComponentSetupDone");
                MusicWorld.Wait(() => world.Storage.MusicPlayer != null && world.Source.isPlaying);
                Assert.Equal("s1", world.Player.CurrentSongId);
            }
            finally
            {
                PlaylistDataStorage.OnTimelineDataLoaded -= onTimeline;
            }
        }

        [Fact]
        public void AWorldWithoutPlaylistsGivesAnEmptyListThatReturningHomeClears()
        {
            using var world = new MusicWorld(withPlaylists: false);
            world.Join();

            Assert.Empty(world.Storage.WorldPlayList);
            MusicWorld.Raise(typeof(UserHomeLoader), "OnJoinUserHome");
            Assert.Null(world.Storage.MusicPlayer);
        }
    }
}
