/*
 * Tests of WorldMusicPlayer playing songs locally on a MusicWorld. The first test steps one player
 * through play, seek, pause, previous, automatic advance, a failing song and repeat-one; the
 * second checks the shuffle order. Events are collected into lists, and the static failure handler
 * is removed in finally so it does not outlive the test.
 */
using System.Collections.Generic;
using System.Linq;
using Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts;
using Xunit;

namespace Elrenex.Tests.Music
{
    public class LocalPlaybackTests
    {
        [Fact]
        public void ThePlayerPlaysSeeksPausesStepsThroughTheListAndReportsAFailedSong()
        {
            // Disposing the world quits UnityHost, stops the backend and deletes the song folder.
            using var world = new MusicWorld();
            world.JoinAndDownload();
            var player = world.Player;
            var played = new List<string>();
            var failed = new List<string>();
            int stopped = 0;
            player.OnSongPlayed += song => played.Add(song.id);
            player.OnSongStopped += () => stopped++;
            System.Action<string> onFailed = failed.Add;
            WorldMusicPlayer.OnSongPlaybackFailed += onFailed;
            try
            {
                player.PlaySong("s2");
                MusicWorld.Wait(() => world.Source.isPlaying);
                player.SeekTo(1.5f);
                // Songs are 4 s long, so seeking to 1.5 s shows "0:01" of "0:04" and a played
                // fraction of 1.5 / 4 = 0.375.
                Assert.Equal(("0:01", "0:04"), player.GetSongElapsedTimeAndLength());
                Assert.Equal(0.375f, player.GetSongPlayedPercent(), 2);

                player.PauseCurrentPlayback();
                Assert.False(world.Source.isPlaying);
                player.ResumeCurrentPlayback();
                Assert.True(world.Source.isPlaying);

                player.PlayPrevSong(); // 1.5 s in: the previous song, not a restart
                MusicWorld.Wait(() => player.CurrentSongId == "s1" && world.Source.isPlaying);

                // near the end of s1, Update moves on to s2 by itself
                player.SeekTo(3.95f);
                MusicWorld.Wait(() => player.CurrentSongId == "s2" && world.Source.isPlaying);

                player.PlayNextSong(); // s3 cannot be had
                MusicWorld.Wait(() => failed.Count == 1);
                Assert.Equal("s3", failed[0]);
                // The failure is reported through the static event with the song id, and the
                // downloader records s3 as Failed.
                Assert.Equal(DownloadStatus.Failed, world.Storage.Downloader.GetStatusForSong("s3"));

                player.RepeatMode = RepeatMode.RepeatOne;
                player.PlaySong("s1");
                MusicWorld.Wait(() => world.Source.isPlaying);
                // Under RepeatOne the AudioSource is set to loop.
                Assert.True(world.Source.loop);
                player.SeekTo(2f);
                player.PlayNextSong(); // the same song, which is already playing, starts again
                Assert.Equal("s1", player.CurrentSongId);
                Assert.True(world.Source.isPlaying);
                // A time below 1 s after seeking to 2 s shows the song was restarted from the
                // beginning.
                Assert.True(world.Source.time < 1f);

                player.StopCurrentPlayback();
                Assert.False(world.Source.isPlaying);
                // The played order is s2, then s1 from Prev, then s2 from the automatic advance,
                // then the s3 attempt, then s1 under repeat. The restart of s1 adds no entry.
                Assert.Equal(new[] { "s2", "s1", "s2", "s3", "s1" }, played);
                Assert.True(stopped > 0);
            }
            finally
            {
                WorldMusicPlayer.OnSongPlaybackFailed -= onFailed;
            }
        }

        [Fact]
        public void ShuffleVisitsEverySongOnceBeforeTheListRepeats()
        {
            using var world = new MusicWorld();
            // Join only, without waiting for downloads, because only the order of played ids is
            // checked.
            world.Join();
            var player = world.Player;
            var played = new List<string>();
            player.OnSongPlayed += song => played.Add(song.id);
            player.IsShuffle = true;

            player.PlaySong("s2");
            player.PlayNextSong();
            player.PlayNextSong();

            Assert.Equal("s2", played[0]);
            // Sorted, the played ids are exactly s1, s2 and s3, so each song appears once.
            Assert.Equal(new[] { "s1", "s2", "s3" }, played.ToArray().OrderBy(id => id));
        }
    }
}
