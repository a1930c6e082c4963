/*
 * Queues songs whose timeline file has a resource key and no downloaded path yet, and drains the
 * queue with a single async loop. ProcessDownloadPlayList appends songs at the back and SelectSong
 * puts one at the front; both then call RunQueue. RunQueue returns at once while a loop is
 * running, so that loop picks up the new entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Elrenex.Core.GameState;
using UnityEngine;

namespace Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts
{
    /// <summary>
    /// Sits beside PlaylistDataStorage and downloads each song's timeline metadata file, one at a
    /// time and a selected song first, into the playlist's "timelines" folder under SavePath. Each
    /// downloaded file is set on the song's TimelineMetadata and announced through
    /// PlaylistDataStorage.OnTimelineDataLoaded(songId, song duration).
    /// </summary>
    public class PlaylistTimelineStorage : MonoBehaviour
    {
        /// <summary>
        /// Each song appears at most once, matched by reference.
        /// </summary>
        private readonly List<(string playlistId, SongData song)> _queue = new List<(string, SongData)>();
        private bool _isRunning;

        public void ProcessDownloadPlayList(List<WorldPlayListData> playlists)
        {
            foreach (var playlist in playlists)
            {
                if (playlist?.songs == null) continue;
                foreach (var song in playlist.songs)
                    Enqueue(playlist.playlist_id, song, false);
            }
            RunQueue();
        }

        public void SelectSong(string playlistId, string songId)
        {
            var storage = GetComponent<PlaylistDataStorage>();
            var playlist = storage != null ? storage.WorldPlayList?.Find(p => p != null && p.playlist_id == playlistId) : null;
            // An unknown playlist or song yields null, which Enqueue ignores.
            Enqueue(playlistId, playlist?.songs?.Find(s => s != null && s.id == songId), true);
            RunQueue();
        }

        private void Enqueue(string playlistId, SongData song, bool first)
        {
            // A queued song is not added twice. When first is set it moves to the front instead:
            // selecting C in [A, B, C] gives [C, A, B].
            if (string.IsNullOrEmpty(song?.timeline_metadata?.resource_key) || song.timeline_metadata.downloadedPath != null) return;
            int queued = _queue.FindIndex(e => e.song == song);
            if (queued >= 0)
            {
                if (!first) return;
                _queue.RemoveAt(queued);
            }
            _queue.Insert(first ? 0 : _queue.Count, (playlistId, song));
        }

        private async void RunQueue()
        {
            // Only one loop drains the queue, so downloads run one at a time.
            if (_isRunning) return;
            _isRunning = true;
            // Uses Unity's destroyed-object check, so the loop stops once the component is
            // destroyed and leaves the rest queued.
            while (_queue.Count > 0 && this != null)
            {
                var (playlistId, song) = _queue[0];
                // Removed before the download, so a failed song is not retried by this loop. A
                // later Enqueue can add it again while its downloadedPath is still null.
                _queue.RemoveAt(0);
                try
                {
                    var manager = FindObjectOfType<ProcessingManagerForDownload>();
                    if (manager == null) throw new InvalidOperationException("No ProcessingManagerForDownload in the scene.");
                    // A null playlist id puts the file directly in SavePath's own timelines
                    // folder.
                    string folder = Path.Combine(GetComponent<PlaylistDataStorage>().SavePath, playlistId ?? string.Empty, "timelines");
                    Directory.CreateDirectory(folder);
                    song.timeline_metadata.SetTimeLinePath(await manager.DownloadFile(song.timeline_metadata.resource_key, string.Empty, folder));
                    // Raised only after the path is set, so listeners find the file already
                    // recorded on the song.
                    PlaylistDataStorage.OnTimelineDataLoaded?.Invoke(song.id, song.Duration);
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"[PlaylistTimelineStorage] Timeline of song {song.id} failed: {e.Message}");
                }
            }
            _isRunning = false;
        }
    }
}
