using System;
using System.Collections.Generic;
using System.Linq;
using Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts;
using Elrenex._App.Core.UI.RENLELOR.NetworkMusicPlayer.PlayMusicTimeSync;
using Elrenex.Core.GameState;
using Elrenex.Shared.Datas;
using Fusion;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Elrenex.Tests.Music
{
    public class NetworkPlaybackTests
    {
        [Fact]
        public void TheStateAuthorityKeepsTheSongAndTheLocalPlayerFollowsIt()
        {
            using var world = new MusicWorld();
            NetworkRunner runner = null;
            NetworkAudioManager nam = null;
            UnityHost.Load(() =>
            {
                runner = new GameObject("Runner").AddComponent<NetworkRunner>();
                var go = new GameObject("NetworkAudioManager");
                go.AddComponent<NetworkObject>();
                nam = go.AddComponent<NetworkAudioManager>();
            });
            var start = runner.StartGame(new StartGameArgs { GameMode = GameMode.Host, SessionName = "w1" });
            MusicWorld.Wait(() => start.IsCompleted);
            var played = new List<string>();
            var repeat = new List<int>();
            var shuffle = new List<bool>();
            Action<TracksData> onPlayed = t => played.Add(t.songId);
            Action<int> onRepeat = repeat.Add;
            Action<bool> onShuffle = shuffle.Add;
            NetworkAudioManager.OnSongPlayed += onPlayed;
            NetworkAudioManager.OnRepeatModeChanged += onRepeat;
            NetworkAudioManager.OnShuffleChanged += onShuffle;
            float Elapsed() => nam.GetCurrentTimeAndLength().current;
            try
            {
                world.JoinAndDownload();
                world.Storage.SetPlaybackSetting(new PlaybackSettingData { autoplay = true });
                MusicWorld.Raise(typeof(ProcessingManagerForComponent), "OnAllComponentSetupDone");

                // autoplay went through the network; the genre is asked before the first resync
                Assert.Equal("s1", nam.CurrentSongId.ToString());
                Assert.True(nam.IsPlaying);
                Assert.Null(nam.GetGenreNameCurrent());
                MusicWorld.Wait(() => world.Player.CurrentSongId == "s1" && world.Source.isPlaying);
                Assert.Equal("Jazz", nam.GetGenreNameCurrent());
                Assert.Equal("s1", played.Last());

                nam.PauseCurrentSong();
                MusicWorld.Wait(() => !world.Source.isPlaying);
                nam.ResumeCurrentSong();
                MusicWorld.Wait(() => world.Source.isPlaying);
                nam.SeekSongToPercent(0.5f);
                Assert.Equal(2f, world.Source.time, 1);
                Assert.Equal(("0:02", "0:04"), nam.GetSongElapsedTimeAndLength());
                UnityHost.Frame();

                nam.Next();
                MusicWorld.Wait(() => world.Player.CurrentSongId == "s2" && world.Source.isPlaying);
                nam.SeekSongToPercent(0.9f);
                UnityHost.Frame();
                nam.Prev(); // 3.6 s in: restart
                Assert.Equal("s2", nam.CurrentSongId.ToString());
                Assert.True(Elapsed() < 0.1f);
                nam.Prev(); // right after: the previous song
                Assert.Equal("s1", nam.CurrentSongId.ToString());

                nam.Next();
                nam.Next(); // s3 failed to download: skipped, and the list starts over
                Assert.Equal("s1", nam.CurrentSongId.ToString());

                // the timer runs out near the end of s1 and the next song starts
                nam.SeekSongToPercent(0.9f);
                MusicWorld.Wait(() => nam.CurrentSongId.ToString() == "s2");
                MusicWorld.Wait(() => world.Player.CurrentSongId == "s2" && world.Source.isPlaying);

                UnityHost.RunFor(1);
                nam.ReplayAtCurrentIndex();
                Assert.Equal("s2", nam.CurrentSongId.ToString());
                Assert.True(Elapsed() < 0.1f);

                nam.Repeat = RepeatMode.RepeatOne;
                nam.Shuffle = true;
                UnityHost.Frame();
                Assert.Equal(1, repeat.Last());
                Assert.True(shuffle.Last());

                // repeating a song whose length the list does not give waits a fallback length
                world.Storage.WorldPlayList[0].songs[1].artifacts = null;
                int version = UnityHost.GetField<int>(nam, "PlaybackVersion");
                UnityHost.RunFor(5);
                Assert.Equal(version + 1, UnityHost.GetField<int>(nam, "PlaybackVersion"));
                Assert.Equal("s2", nam.CurrentSongId.ToString());

                nam.StopCurrentSong();
                MusicWorld.Wait(() => !world.Source.isPlaying && world.Source.clip == null);
            }
            finally
            {
                NetworkAudioManager.OnSongPlayed -= onPlayed;
                NetworkAudioManager.OnRepeatModeChanged -= onRepeat;
                NetworkAudioManager.OnShuffleChanged -= onShuffle;
            }
        }
    }
}
