using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Elrenex.Core.Common.Utils;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Core.GameState;
using UnityEngine;

namespace Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts
{
    /// <summary>
    /// Downloads the songs of the world playlists one at a time, in list order, through the
    /// program's download manager (ProcessingManagerForDownload) into a folder per playlist under
    /// PlaylistDataStorage.SavePath; a selected song moves to the front of the queue. Keeps each
    /// song's status and loads its clip from the downloaded file.
    /// </summary>
    public class WorldPlayListDownloader : MonoBehaviour
    {
        public ElrenexApi elrenexApi;

        private readonly Dictionary<string, DownloadRequest> _requests = new Dictionary<string, DownloadRequest>();
        private readonly List<DownloadRequest> _queue = new List<DownloadRequest>();
        private readonly Dictionary<string, string> _fileNames = new Dictionary<string, string>();
        private bool _isRunning;

        public void ProcessDownloadPlayList(List<WorldPlayListData> playlists)
        {
            foreach (var playlist in playlists)
            {
                if (playlist?.songs == null) continue;
                foreach (var song in playlist.songs)
                {
                    if (song != null && !string.IsNullOrEmpty(song.id) && !_requests.ContainsKey(song.id))
                        _queue.Add(CreateRequest(playlist.playlist_id, song));
                }
            }
            RunQueue();
        }

        /// <summary>
        /// Puts a queued song first; a song not yet known (a pushed one) is looked up in the
        /// playlists and queued first. Songs already downloading, done or failed stay as they are.
        /// </summary>
        public void SelectSong(string songId)
        {
            if (string.IsNullOrEmpty(songId)) return;
            if (_requests.TryGetValue(songId, out var request))
            {
                if (request.Status != DownloadStatus.Queued) return;
                _queue.Remove(request);
            }
            else
            {
                var (playlistId, song) = FindSong(songId);
                if (song == null) return;
                request = CreateRequest(playlistId, song);
            }
            _queue.Insert(0, request);
            RunQueue();
        }

        public DownloadStatus GetStatusForSong(string songId)
        {
            return songId != null && _requests.TryGetValue(songId, out var request) ? request.Status : DownloadStatus.None;
        }

        /// <summary>
        /// Completes with the song's file path, or fails with the download's error; null for an
        /// unknown song.
        /// </summary>
        public Task<string> GetDownloadTask(string songId)
        {
            return songId != null && _requests.TryGetValue(songId, out var request) ? request.Tcs.Task : null;
        }

        /// <summary>
        /// The song's clip once it is loaded or its file is downloaded; null before.
        /// </summary>
        public async Task<AudioClip> GetAudioClip(string songId)
        {
            var (_, song) = FindSong(songId);
            if (song?.clip != null) return song.clip;
            if (!_requests.TryGetValue(songId, out var request) || request.Status != DownloadStatus.Completed) return null;

            AudioClip clip = null;
            await AudioUtils.LoadAudioClip(await request.Tcs.Task, c => clip = c,
                e => Debug.LogWarning($"[WorldPlayListDownloader] Cannot load the clip of {songId}: {e.Message}"));
            song?.LoadAudioClip(clip);
            return clip;
        }

        /// <summary>
        /// The link the song's file is served at (for streaming); throws when the backend has none.
        /// </summary>
        public async Task<string> GetSongDownloadUrl(string songId)
        {
            var (_, song) = FindSong(songId);
            if (song == null) return null;
            var resource = await elrenexApi.ApiResourcesService.GetResourceUrl(song.resource_key, string.Empty);
            _fileNames[songId] = Path.GetFileName(resource?.Metadata?.FileName ?? string.Empty);
            return resource?.Url;
        }

        /// <summary>
        /// Keeps the bytes of a fully streamed song as its downloaded file (under the name the
        /// backend gives it), unless its download is running or done.
        /// </summary>
        public void SaveSongToCache(string songId, byte[] data)
        {
            if (data == null || !_requests.TryGetValue(songId, out var request)) return;
            if (request.Status == DownloadStatus.Downloading || request.Status == DownloadStatus.Completed) return;
            if (!_fileNames.TryGetValue(songId, out var fileName) || !fileName.Contains(".")) return;

            Directory.CreateDirectory(request.SavePath);
            string path = Path.Combine(request.SavePath, fileName);
            File.WriteAllBytes(path, data);
            _queue.Remove(request);
            Finish(request, path, null);
        }

        /// <summary>
        /// A song that played is no longer counted as failed.
        /// </summary>
        public void NotifySongClipReady(string songId)
        {
            if (songId != null && _requests.TryGetValue(songId, out var request) && request.Status == DownloadStatus.Failed)
                request.Status = DownloadStatus.Completed;
        }

        public void NotifySongFailed(string songId)
        {
            if (songId != null && _requests.TryGetValue(songId, out var request) && request.Status != DownloadStatus.Downloading)
            {
                _queue.Remove(request);
                request.Status = DownloadStatus.Failed;
            }
        }

        private DownloadRequest CreateRequest(string playlistId, SongData song)
        {
            var storage = GetComponentInParent<PlaylistDataStorage>();
            string root = storage != null ? storage.SavePath : Path.Combine(Application.persistentDataPath, "Downloads", "PlayLists");
            var request = new DownloadRequest
            {
                PlaylistId = playlistId,
                SongId = song.id,
                ResourceKey = song.resource_key,
                SavePath = Path.Combine(root, playlistId ?? string.Empty),
                Tcs = new TaskCompletionSource<string>(),
                Status = DownloadStatus.Queued
            };
            _requests[song.id] = request;
            return request;
        }

        private async void RunQueue()
        {
            if (_isRunning) return;
            _isRunning = true;
            while (_queue.Count > 0 && this != null)
            {
                var request = _queue[0];
                _queue.RemoveAt(0);
                request.Status = DownloadStatus.Downloading;
                try
                {
                    Directory.CreateDirectory(request.SavePath);
                    var manager = FindObjectOfType<ProcessingManagerForDownload>();
                    if (manager == null) throw new InvalidOperationException("No ProcessingManagerForDownload in the scene.");
                    Finish(request, await manager.DownloadFile(request.ResourceKey, string.Empty, request.SavePath), null);
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"[WorldPlayListDownloader] Download of song {request.SongId} failed: {e.Message}");
                    Finish(request, null, e);
                }
            }
            _isRunning = false;
        }

        private static void Finish(DownloadRequest request, string path, Exception error)
        {
            request.Status = error == null ? DownloadStatus.Completed : DownloadStatus.Failed;
            request.Progress = error == null ? 1f : request.Progress;
            if (error == null) request.Tcs.TrySetResult(path);
            else request.Tcs.TrySetException(error);
        }

        private (string playlistId, SongData song) FindSong(string songId)
        {
            var storage = GetComponentInParent<PlaylistDataStorage>();
            if (storage == null || storage.WorldPlayList == null || songId == null) return (null, null);
            foreach (var playlist in storage.WorldPlayList)
            {
                var song = playlist?.songs?.Find(s => s != null && s.id == songId);
                if (song != null) return (playlist.playlist_id, song);
            }
            return (null, null);
        }
    }
}
