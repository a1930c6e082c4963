/*
 * Plays songs from a list of playlists through an AudioSource that the component adds to itself.
 * PlaySong looks up the song and first asks the downloader for a clip it already holds. Failing
 * that, it gets a URL and streams the song through StartStreaming, which falls back to a full
 * download if no clip comes out. After every await the code checks _currentSongId again, so a
 * newer request replaces an older one. StopCurrentPlayback resets the shared flags and drops the
 * web request, and the streaming loops watch for that reference changing. Next and previous follow
 * either list order or a local shuffled queue of indices, and Update advances at song end only
 * when no NetworkAudioManager is found.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using System;
using Elrenex._App.Core.UI.RENLELOR.NetworkMusicPlayer.PlayMusicTimeSync;
using System.Threading.Tasks; // For Task / await
using System.Linq;


namespace Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts
{
    /// <summary>
    /// SetPlayListData must be called before any song lookup can succeed, because every lookup
    /// walks _worldPlayList.
    /// </summary>
    public class WorldMusicPlayer : MonoBehaviour
    {
        /// <summary>
        /// Supplies clips, download URLs, download tasks and the cache, and receives ready or
        /// failed notices for each song; PlaySong and StartStreaming use it without a null check on
        /// several paths.
        /// </summary>
        public WorldPlayListDownloader WorldPlayListDownloader;

        private AudioSource _audioSource;
        /// <summary>
        /// Holds playlists in order; GetAllSongs flattens them, and shuffle indices and next/prev
        /// positions refer to that flattened order.
        /// </summary>
        private List<WorldPlayListData> _worldPlayList;

        /// <summary>
        /// RepeatOne is carried out by setting AudioSource.loop, so a looping clip never stops and
        /// Update never sees an end of song.
        /// </summary>
        private RepeatMode _repeatMode = RepeatMode.RepeatAll;
        private bool _isShuffle = false;

        /// <summary>
        /// Reference to the live streaming request; StopCurrentPlayback sets it to null, and async
        /// loops compare against their own copy to notice that they have been replaced.
        /// </summary>
        private UnityWebRequest _streamingWebRequest;
        private AudioClip _streamingAudioClip;

        private string _currentSongId;
        /// <summary>
        /// Duration from the song metadata, used instead of the clip length while streaming;
        /// StartStreaming sets it to 180 seconds when the metadata gives zero or less.
        /// </summary>
        private float _currentDuration;
        private bool _isStreaming = false;
        private bool _isPaused = false;
        private bool _isLoading = false;
        /// <summary>
        /// Set false before every Play call, and set true by Update once the source actually
        /// reports playing, so end-of-song detection does not fire in the frame before playback
        /// begins.
        /// </summary>
        private bool _hasStartedPlaying = false;

        // Own local shuffled queue
        private readonly List<int> _localShuffledIndices = new List<int>();
        /// <summary>
        /// Position in _localShuffledIndices of the song now playing; -1 means no queue has been
        /// built yet.
        /// </summary>
        private int _localShufflePointer = -1;
        /// <summary>
        /// Starts far in the past so the first PlayPrevSong click counts as more than 3 seconds
        /// after the previous one.
        /// </summary>
        private float _lastLocalPrevClickTime = -100f;

        #region Events

        /// <summary>
        /// record song is playing into PlayManager
        /// </summary>
        public event Action<SongData> OnSongPlayed;

        /// <summary>
        /// Raised by every StopCurrentPlayback call, including the one inside each PlaySong before
        /// the new song loads.
        /// </summary>
        public event Action OnSongStopped;
        /// <summary>
        /// Static, so listeners get failures from every instance, keyed only by song id.
        /// </summary>
        public static event Action<string> OnSongPlaybackFailed;

        #endregion

        /// <summary>
        /// give you the repeat mode for sure
        /// </summary>
        public RepeatMode RepeatMode
        {
            get => _repeatMode;
            // Changes looping live on the current clip; if set before Awake, the value is applied
            // at the next Play call instead.
            set
            {
                _repeatMode = value;
                if (_audioSource != null)
                {
                    _audioSource.loop = _repeatMode == RepeatMode.RepeatOne;
                }
            }
        }

        public bool IsShuffle
        {
            get => _isShuffle;
            set => _isShuffle = value;
        }


        public string CurrentSongId => _currentSongId;
        public SongData CurrentSong => FindSongData(_currentSongId);
        public List<WorldPlayListData> WorldPlayList => _worldPlayList;
        public bool IsLoading => _isLoading;

        private void Awake()
        {
            // The AudioSource is created here, so it does not exist before Awake runs; members
            // check it for null.
            _audioSource = gameObject.AddComponent<AudioSource>();
            // Found at startup and searched for again in Update while still missing; its presence
            // turns off local auto-advance.
            _netAudioManager = FindObjectOfType<NetworkAudioManager>();
        }

        private void OnDestroy()
        {
            // Aborts any streaming request so pending async loops see a changed request and stop
            // touching the source.
            StopCurrentPlayback();
            _localShuffledIndices.Clear();
            _localShufflePointer = -1;
        }

        [SerializeField] private NetworkAudioManager _netAudioManager;

        #region play api

        /// <summary>
        /// Inspector test entry; it plays the first song of the first playlist.
        /// </summary>
        [ContextMenu("TestPlaySong0")]
        public void PlaySong0()
        {
            PlaySong(_worldPlayList[0].songs[0].id);
        }

        /// <summary>
        /// Stores the list by reference without rebuilding the shuffle queue; PlayNextSong and
        /// PlayPrevSong rebuild that queue when its count stops matching the song count.
        /// </summary>
        public void SetPlayListData(List<WorldPlayListData> worldPlayList)
        {
            _worldPlayList = worldPlayList;
        }

        /// <summary>
        /// Only selects the song and its duration so progress and resume have something to work
        /// with; no audio is loaded.
        /// </summary>
        public void SetDefaultSong(string songId)
        {
            _currentSongId = songId;
            var song = FindSongData(songId);
            if (song != null) _currentDuration = song.Duration;
        }

        /// <summary>
        /// Resets every playback flag before touching the request and source, so status checks made
        /// during teardown already read as idle.
        /// </summary>
        public void StopCurrentPlayback()
        {
            _isStreaming = false;
            _isPaused = false;
            _isLoading = false;
            _hasStartedPlaying = false;

            if (_streamingWebRequest != null)
            {
                // Abort then Dispose ends the transfer; setting the field to null is what
                // StartStreaming and SeekTo compare against.
                _streamingWebRequest.Abort();
                _streamingWebRequest.Dispose();
                _streamingWebRequest = null;
            }
            if (_audioSource != null)
            {
                _audioSource.Stop();
                _audioSource.clip = null;
            }
            _streamingAudioClip = null;

            OnSongStopped?.Invoke();
        }

        /// <summary>
        /// 播放指定song
        /// </summary>
        /// <param name="songId"></param>
        public async void PlaySong(string songId)
        {
            // A repeat request for the current, unpaused song is dropped while it is loading or
            // audibly playing; a paused or stopped current song falls through and reloads from the
            // start.
            if (_currentSongId == songId && !_isPaused)
            {
                if (_isLoading)
                {
                    Debug.Log($"[WorldMusicPlayer] PlaySong({songId}) ignored: already loading this song.");
                    return;
                }
                
                if (_audioSource != null && _audioSource.clip != null && _audioSource.isPlaying)
                {
                    Debug.Log($"[WorldMusicPlayer] PlaySong({songId}) ignored: already playing this song.");
                    return;
                }
            }

            _isPaused = false;
            // StopCurrentPlayback clears _isLoading, so loading is set again afterwards, and the
            // id is stored before any await so later checks can tell whether this call is still
            // current.
            StopCurrentPlayback();
            _isLoading = true;
            _currentSongId = songId;

            var song = FindSongData(songId);
            if (song == null)
            {
                Debug.LogError("[WorldMusicPlayer] Song not found: " + songId);
                _isLoading = false;
                return;
            }

            // If shuffling, sync local shuffled queue pointer to this song
            if (_isShuffle)
            {
                // Keeps the shuffle pointer on the chosen song. If the queue size matches, the
                // pointer jumps to that song's slot; otherwise a new queue is built with the song
                // at the front. Example: the song is flattened index 4 and the queue is
                // [2,4,0,1,3], so the pointer becomes 1.
                var allSongs = GetAllSongs();
                int indexInAll = allSongs.FindIndex(s => s.id == songId);
                if (indexInAll >= 0)
                {
                    if (_localShuffledIndices.Count != allSongs.Count)
                    {
                        GenerateLocalShuffledQueue(allSongs, indexInAll);
                    }
                    else
                    {
                        int pos = _localShuffledIndices.IndexOf(indexInAll);
                        if (pos >= 0)
                        {
                            _localShufflePointer = pos;
                        }
                        else
                        {
                            GenerateLocalShuffledQueue(allSongs, indexInAll);
                        }
                    }
                }
            }

            // Publish to PlayManager
            OnSongPlayed?.Invoke(song);

            // 优先尝试获取缓存或已下载好的 AudioClip (比如通过 SelectSong 提前点击下载的歌)
            var cachedClip = await WorldPlayListDownloader.GetAudioClip(songId);
            // Fast path for a clip the downloader already holds. If another song was chosen during
            // the await, the call returns without touching the source or the loading flag, since
            // the newer call owns them.
            if (cachedClip != null)
            {
                if (_currentSongId == songId)
                {
                    _audioSource.clip = cachedClip;
                    _hasStartedPlaying = false;
                    _audioSource.loop = _repeatMode == RepeatMode.RepeatOne;
                    _audioSource.Play();

                    _isLoading = false;
                    WorldPlayListDownloader?.NotifySongClipReady(songId);
                }
                return;
            }

            // 尝试启动流式播放
            if (SupportsStreaming(song))
            {
                // Every song comes here, because SupportsStreaming returns true for all input.
                // SelectSong is called before the URL is requested so the downloader can
                // prioritise this song.
                WorldPlayListDownloader.SelectSong(songId);
                string downloadUrl = null;
                try
                {
                    // 获取下载链接 (这将立即返回或者等待下载队列完成获取url)
                    downloadUrl = await WorldPlayListDownloader.GetSongDownloadUrl(songId);
                }
                catch (Exception ex)
                {
                    Debug.LogError($"[WorldMusicPlayer] Exception retrieving download URL for {songId}: {ex.Message}");
                }

                // No URL means neither streaming nor download can start, so the call reports
                // failure to both the downloader and the static event.
                if (string.IsNullOrEmpty(downloadUrl))
                {
                    Debug.LogError($"[WorldMusicPlayer] Failed to retrieve download URL for song {songId}.");
                    _isLoading = false;
                    WorldPlayListDownloader?.NotifySongFailed(songId);
                    OnSongPlaybackFailed?.Invoke(songId);
                    return;
                }
                
                // The URL await may finish after the user has picked something else; in that case
                // streaming is skipped.
                if (_currentSongId == songId)
                {
                    StartStreaming(downloadUrl, song);
                }
                else
                {
                    _isLoading = false;
                }
            }
            else
            {
                // 不支持流式播放，拿到 url 后等待整首下载
                WorldPlayListDownloader.SelectSong(songId);
                Debug.Log($"[WorldMusicPlayer] Song {songId} does not support streaming. Waiting for download...");
                // Waits for the downloader's task and then plays the clip only if this song is
                // still current. A failure is reported even when the song simply changed during
                // the wait.
                var clip = await WaitForFullDownload(songId);
                if (clip != null && _currentSongId == songId)
                {
                    _audioSource.clip = clip;
                    _hasStartedPlaying = false;
                    _audioSource.loop = _repeatMode == RepeatMode.RepeatOne;
                    _audioSource.Play();

                    _isLoading = false;
                    WorldPlayListDownloader?.NotifySongClipReady(songId);
                }
                else
                {
                    _isLoading = false;
                    WorldPlayListDownloader?.NotifySongFailed(songId);
                    OnSongPlaybackFailed?.Invoke(songId);
                }
            }
        }

        /// <summary>
        /// The ogg comparison does not affect the result, because of the trailing true; PlaySong
        /// always takes the streaming branch and StartStreaming handles the fallback.
        /// </summary>
        private bool SupportsStreaming(SongData song)
        {
            // 目前完全音频格式支持流式播放 (如 .ogg, , .wav, etc.)
            return (song.Format ?? string.Empty).ToLower() == "ogg" ||
                   true; // 尝试所有的带 url 的格式流播， 流播失败再尝试下载
        }

        /// <summary>
        /// 等待歌曲下载下来之后播放歌曲
        /// </summary>
        /// <param name="songId"></param>
        /// <returns></returns>
        private async Task<AudioClip> WaitForFullDownload(string songId)
        {
            // Errors from the download task are swallowed, and the following clip lookup alone
            // decides what the caller gets.
            var downloadTask = WorldPlayListDownloader.GetDownloadTask(songId);
            if (downloadTask != null)
            {
                try { await downloadTask; } catch { }
            }

            return await WorldPlayListDownloader.GetAudioClip(songId);
        }

        /// <summary>
        /// InProgress and Success both count as not failed, so this can be polled while a request
        /// is still running.
        /// </summary>
        private static bool IsRequestFailed(UnityWebRequest request)
        {
            return request.result == UnityWebRequest.Result.ConnectionError ||
                   request.result == UnityWebRequest.Result.ProtocolError ||
                   request.result == UnityWebRequest.Result.DataProcessingError;
        }

        /// <summary>
        /// Async void, so exceptions are not returned to PlaySong. Stages: wait until a partial
        /// clip exists, play it, wait for the whole body, then cache it.
        /// </summary>
        private async void StartStreaming(string url, SongData song)
        {
            _isStreaming = true;
            _currentDuration = song.Duration;
            // 180 seconds is the fallback length used by seek estimates and end detection when the
            // metadata gives no duration.
            if (_currentDuration <= 0) _currentDuration = 180f;

            // The request always asks for Ogg Vorbis whatever the song's format; a decode failure
            // ends in the full-download fallback below.
            _streamingWebRequest = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.OGGVORBIS);
            var request = _streamingWebRequest;
            var downloadHandler = (DownloadHandlerAudioClip)_streamingWebRequest.downloadHandler;
            // With streamAudio on, the handler can hand out a clip before the download finishes,
            // which is what the polling loop waits for.
            downloadHandler.streamAudio = true;

            var operation = _streamingWebRequest.SendWebRequest();

            // Polls once per frame through Task.Yield. It stops when the song changes, the request
            // is replaced, the request fails, or a clip becomes readable.
            while (!operation.isDone)
            {
                if (_currentSongId != song.id || _streamingWebRequest != request) break;
                if (IsRequestFailed(request)) break;

                bool clipReady = false;

                try
                {
                    clipReady = downloadHandler.audioClip != null;
                }
                catch (InvalidOperationException)
                {
                    // DownloadHandler 在解析过程中内部检查状态不同且报错，忽略这并继续等待
                    clipReady = false;
                }

                if (clipReady)
                {
                    break;
                }

                await Task.Yield();
            }

            // A replaced request means StopCurrentPlayback or a newer stream owns the state, so
            // this call must not report or play anything.
            if (_streamingWebRequest != request) return;

            if (IsRequestFailed(request))
            {
                Debug.LogError($"[WorldMusicPlayer] Streaming error: {request.error}");
                _isLoading = false;
                WorldPlayListDownloader?.NotifySongFailed(song.id);
                OnSongPlaybackFailed?.Invoke(song.id);
                return;
            }

            // This check comes after the failure check; a request that was stopped for another
            // song has already returned above.
            if (_currentSongId != song.id) return;

            AudioClip clip = null;
            try
            {
                clip = downloadHandler.audioClip;
            }
            catch (System.Exception e)
            {
                Debug.LogError($"[WorldMusicPlayer] Failed to obtain streamed clip for {song.id}: {e.Message}");
            }

            // 如果流式播放失败（或无效的），转到正常完全下载
            if (clip == null)
            {
                Debug.LogError($"[WorldMusicPlayer] Streamed clip is null/unsupported for {song.id}. Falling back to full download.");
                // Loading is cleared before the full-download wait, so ResumeCurrentPlayback is
                // not blocked while the fallback runs.
                _isLoading = false;
                var fullClip = await WaitForFullDownload(song.id);
                if (fullClip != null && _currentSongId == song.id)
                {
                    // The fallback plays a complete clip, so streaming mode is turned off and
                    // progress and end detection switch to the clip's real length.
                    _isStreaming = false;
                    _audioSource.clip = fullClip;
                    _hasStartedPlaying = false;
                    _audioSource.loop = _repeatMode == RepeatMode.RepeatOne;
                    _audioSource.Play();
                    WorldPlayListDownloader?.NotifySongClipReady(song.id);
                }
                else
                {
                    WorldPlayListDownloader?.NotifySongFailed(song.id);
                    OnSongPlaybackFailed?.Invoke(song.id);
                }
                return;
            }

            // Keeping the clip in a field lets the completion step below attach the same clip to
            // the song data.
            _streamingAudioClip = clip;
            _audioSource.clip = _streamingAudioClip;
            _hasStartedPlaying = false;
            _audioSource.loop = _repeatMode == RepeatMode.RepeatOne;
            _audioSource.Play();

            _isLoading = false;
            WorldPlayListDownloader?.NotifySongClipReady(song.id);

            // Keeps the request alive after playback starts, so the full body can be cached once
            // the download completes.
            while (!operation.isDone)
            {
                if (_currentSongId != song.id) break;
                await Task.Yield();
            }

            // Caching only happens if the song, the request and a successful finish all still
            // hold; a stop or a song change on the way skips it.
            if (_currentSongId == song.id && _streamingWebRequest == request && operation.isDone && request.result == UnityWebRequest.Result.Success)
            {
                WorldPlayListDownloader.SaveSongToCache(song.id, request.downloadHandler.data);
                song.LoadAudioClip(_streamingAudioClip);
            }
        }

        /// <summary>
        /// Async void; a seek past the streamed part keeps waiting across frames while the song
        /// plays on.
        /// </summary>
        public async void SeekTo(float targetTime)
        {
            if (_audioSource == null || _audioSource.clip == null) return;

            float clipLength = _audioSource.clip.length;
            // A streamed clip can report zero length, so the metadata duration takes its place.
            if (clipLength <= 0f) clipLength = _currentDuration;

            // The target is kept just under the end, so a seek never lands exactly on the last
            // instant. Example: for a 180 s clip, a request for 200 becomes 179.99.
            float clampedTarget = Mathf.Clamp(targetTime, 0f, Mathf.Max(0f, clipLength - 0.01f));

            try
            {
                // For fully loaded clips the sample position is also set. Example: 30 s at 44100
                // Hz gives 1,323,000, limited to samples minus 1. Failures here are ignored
                // because the time assignment follows.
                if (!_isStreaming && _audioSource.clip.frequency > 0)
                {
                    int samplePosition = Mathf.Clamp(Mathf.FloorToInt(clampedTarget * _audioSource.clip.frequency), 0, Mathf.Max(0, _audioSource.clip.samples - 1));
                    _audioSource.timeSamples = samplePosition;
                }
            }
            catch (Exception) { }

            try
            {
                _audioSource.time = clampedTarget;
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[WorldMusicPlayer] SeekTo setting _audioSource.time failed: {e.Message}");
            }

            // A stopped but unpaused source restarts on seek; a paused one stays paused at the new
            // position.
            if (!_audioSource.isPlaying && !_isPaused)
            {
                _audioSource.Play();
            }

            if (_isStreaming &&
                _streamingWebRequest != null &&
                !_streamingWebRequest.isDone)
            {
                // Progress is treated as proportional to time. Example: 25% of 200 s gives 50 s,
                // so a target of 80 s waits for more data and then seeks again.
                float downloadedDuration = _streamingWebRequest.downloadProgress * _currentDuration;
                if (clampedTarget > downloadedDuration)
                {
                    Debug.Log($"[WorldMusicPlayer] Seek target {clampedTarget}s not loaded yet (downloaded {downloadedDuration}s). Waiting...");
                    // The request is captured so that the second seek is skipped if the stream was
                    // stopped or replaced during the wait.
                    var seekRequest = _streamingWebRequest;
                    while (_isStreaming && _streamingWebRequest != null && !_streamingWebRequest.isDone)
                    {
                        downloadedDuration = _streamingWebRequest.downloadProgress * _currentDuration;
                        if (clampedTarget <= downloadedDuration) break;
                        await Task.Yield();
                    }

                    // Re-check after waiting
                    if (_audioSource != null && _audioSource.clip != null && _currentSongId != null && _streamingWebRequest == seekRequest)
                    {
                        try
                        {
                            _audioSource.time = clampedTarget;
                        }
                        catch { }
                        
                        if (!_audioSource.isPlaying && !_isPaused)
                        {
                            _hasStartedPlaying = false;
                            _audioSource.loop = _repeatMode == RepeatMode.RepeatOne;
                            _audioSource.Play();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a source that is playing is paused, so _isPaused never becomes true for silence.
        /// </summary>
        public void PauseCurrentPlayback()
        {
            if (_audioSource != null && _audioSource.isPlaying)
            {
                _audioSource.Pause();
                _isPaused = true;
            }
        }

        /// <summary>
        /// Clears the pause flag even while loading, so the pending load will play once ready. With
        /// no clip, it reloads the current song through PlaySong.
        /// </summary>
        public void ResumeCurrentPlayback()
        {
            _isPaused = false;

            if (_isLoading)
            {
                return;
            }

            if (_audioSource != null && !_audioSource.isPlaying)
            {
                if (_audioSource.clip != null)
                {
                    _hasStartedPlaying = false;
                    _audioSource.Play();
                }
                else if (!string.IsNullOrEmpty(_currentSongId))
                {
                    PlaySong(_currentSongId);
                }
            }
        }

        /// <summary>
        /// Returns a new list each call, so callers cannot change the playlists through it.
        /// Playlists whose song list is null are skipped.
        /// </summary>
        public List<SongData> GetAllSongs()
        {
            var allSongs = new List<SongData>();
            if (_worldPlayList != null)
            {
                foreach (var playlist in _worldPlayList)
                {
                    if (playlist.songs != null) allSongs.AddRange(playlist.songs);
                }
            }
            return allSongs;
        }

        // ----------------------------------------
        // 本地洗牌队列
        // ----------------------------------------

        private void GenerateLocalShuffledQueue(List<SongData> songs, int currentSongIndex)
        {
            // Builds the indices 0..n-1 and mixes them with a Fisher–Yates shuffle drawn from
            // UnityEngine.Random.
            _localShuffledIndices.Clear();
            if (songs == null || songs.Count == 0) return;

            for (int i = 0; i < songs.Count; i++) _localShuffledIndices.Add(i);

            for (int i = _localShuffledIndices.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                int temp = _localShuffledIndices[i];
                _localShuffledIndices[i] = _localShuffledIndices[j];
                _localShuffledIndices[j] = temp;
            }

            // Swaps the current song into slot 0 with the pointer on it, so the next step plays a
            // different song. An index of -1 leaves the shuffle as drawn.
            if (currentSongIndex >= 0 && currentSongIndex < songs.Count)
            {
                int pos = _localShuffledIndices.IndexOf(currentSongIndex);
                if (pos >= 0)
                {
                    _localShuffledIndices[pos] = _localShuffledIndices[0];
                    _localShuffledIndices[0] = currentSongIndex;
                }
            }

            _localShufflePointer = 0;
        }

        /// <summary>
        /// Used at the start of a new shuffle cycle. If the song that just ended is drawn first, it
        /// is swapped with a random later slot so it does not play twice in a row; a one-song list
        /// keeps it.
        /// </summary>
        private void GenerateLocalShuffledQueueAvoidFirst(List<SongData> songs, int avoidIndex)
        {
            GenerateLocalShuffledQueue(songs, -1);
            if (_localShuffledIndices.Count > 1 && _localShuffledIndices[0] == avoidIndex)
            {
                int j = UnityEngine.Random.Range(1, _localShuffledIndices.Count);
                int temp = _localShuffledIndices[0];
                _localShuffledIndices[0] = _localShuffledIndices[j];
                _localShuffledIndices[j] = temp;
            }
            _localShufflePointer = 0;
        }

        // ----------------------------------------
        // 播放队列操作
        // ----------------------------------------

        public void PlayNextSong()
        {
            // Positions come from the first song in the flattened list whose id matches; -1 means
            // the current id is not in the list.
            var allSongs = GetAllSongs();
            if (allSongs.Count == 0) return;

            int curIdx = allSongs.FindIndex(s => s.id == _currentSongId);

            // RepeatOne restarts the current song instead of advancing: a playing song is seeked
            // to 0, and a stopped one is replayed.
            if (_repeatMode == RepeatMode.RepeatOne && curIdx >= 0)
            {
                if (_audioSource != null && _audioSource.isPlaying) SeekTo(0f);
                else PlaySong(allSongs[curIdx].id);
                return;
            }

            if (_isShuffle)
            {
                // A missing or outdated queue is rebuilt with the current song first, and the
                // increment below then moves past it.
                if (_localShuffledIndices.Count == 0 || _localShuffledIndices.Count != allSongs.Count)
                    GenerateLocalShuffledQueue(allSongs, curIdx);

                _localShufflePointer++;

                // Past the last slot, RepeatAll reshuffles and starts the new cycle at slot 0;
                // otherwise playback stops.
                if (_localShufflePointer >= _localShuffledIndices.Count)
                {
                    if (_repeatMode == RepeatMode.RepeatAll)
                    {
                        int avoidIdx = curIdx >= 0 ? curIdx : 0;
                        GenerateLocalShuffledQueueAvoidFirst(allSongs, avoidIdx);
                    }
                    else
                    {
                        StopCurrentPlayback();
                        return;
                    }
                }

                // The queue holds flattened indices, so the song is read from allSongs; PlaySong
                // will then find the pointer already on that slot.
                int realIdx = _localShuffledIndices[_localShufflePointer];
                PlaySong(allSongs[realIdx].id);
            }
            else
            {
                // In list order, an unknown current song starts from index 0, and the last song
                // wraps to 0 only under RepeatAll.
                int nextIdx = curIdx >= 0 ? curIdx + 1 : 0;

                if (nextIdx >= allSongs.Count)
                {
                    if (_repeatMode == RepeatMode.RepeatAll)
                    {
                        nextIdx = 0;
                    }
                    else
                    {
                        Debug.Log("[WorldMusicPlayer] Reached end of playlist. No RepeatAll. Stopping.");
                        StopCurrentPlayback();
                        return;
                    }
                }

                PlaySong(allSongs[nextIdx].id);
            }
        }

        public void PlayPrevSong()
        {
            var allSongs = GetAllSongs();
            if (allSongs.Count == 0) return;

            // First click rule: if listened > 3 seconds and last click was > 3s ago, restart
            float currentTime = GetPlaybackProgress().Item1;
            // The click time is recorded before the decision, so a second click within 3 seconds
            // goes back a song. Example: at 10 s, the first click restarts, and a click 1 s later
            // moves to the previous song.
            float timeSinceLast = Time.time - _lastLocalPrevClickTime;
            _lastLocalPrevClickTime = Time.time;

            if (currentTime > 3f && timeSinceLast > 3f)
            {
                SeekTo(0f);
                return;
            }

            // RepeatOne and every start-of-list case restart the current song instead of moving.
            int curIdx = allSongs.FindIndex(s => s.id == _currentSongId);

            if (_repeatMode == RepeatMode.RepeatOne && curIdx >= 0)
            {
                SeekTo(0f);
                return;
            }

            if (_isShuffle)
            {
                if (_localShuffledIndices.Count == 0 || _localShuffledIndices.Count != allSongs.Count)
                {
                    int startIdx = curIdx >= 0 ? curIdx : 0;
                    GenerateLocalShuffledQueue(allSongs, startIdx);
                }

                // At the front of the shuffle queue there is no earlier song, so the current one
                // restarts.
                if (_localShufflePointer <= 0)
                {
                    SeekTo(0f);
                    return;
                }

                _localShufflePointer--;
                int realIdx = _localShuffledIndices[_localShufflePointer];
                PlaySong(allSongs[realIdx].id);
            }
            else
            {
                // At index 0, or for an unknown song, there is no earlier entry in list order, and
                // no wrap to the end is done.
                if (curIdx <= 0)
                {
                    SeekTo(0f);
                    return;
                }

                int prevIdx = curIdx - 1;
                PlaySong(allSongs[prevIdx].id);
            }
        }

        /// <summary>
        /// Time comes from the source. Duration is the clip length for fully loaded clips, and the
        /// metadata value while streaming.
        /// </summary>
        public (float time, float duration) GetPlaybackProgress()
        {
            float time = 0;
            float duration = _currentDuration;

            if (_audioSource != null)
            {
                time = _audioSource.time;
                if (_audioSource.clip != null && !_isStreaming)
                {
                    duration = _audioSource.clip.length;
                }
            }

            // Falls back to 180 s so that callers dividing by duration never see zero.
            if (duration <= 0) duration = 180f;

            return (time, duration);
        }

        public (string elapsed, string total) GetSongElapsedTimeAndLength()
        {
            var (time, duration) = GetPlaybackProgress();

            // Formats minutes and zero-padded seconds. Example: 125.7 s gives "2:05".
            int tMin = Mathf.FloorToInt(time / 60);
            int tSec = Mathf.FloorToInt(time % 60);
            int dMin = Mathf.FloorToInt(duration / 60);
            int dSec = Mathf.FloorToInt(duration % 60);

            string e = $"{tMin}:{tSec:00}";
            string t = $"{dMin}:{dSec:00}";

            return (e, t);
        }

        /// <summary>
        /// Clamped to the range 0 to 1, because the source time can run past the metadata duration
        /// while streaming.
        /// </summary>
        public float GetSongPlayedPercent()
        {
            var (time, duration) = GetPlaybackProgress();

            if (duration <= 0) return 0f;
            return Mathf.Clamp01(time / duration);
        }


        private void Update()
        {
            if (_netAudioManager == null)
            {
                _netAudioManager = FindObjectOfType<NetworkAudioManager>();
            }
            // 面向vr客户端, 使用服务器端同步时间播放;
            if (_netAudioManager != null)
            {
                return;
            }

            // Paused or loading songs are never treated as finished, so a pause never triggers
            // auto-advance.
            if (_audioSource == null || string.IsNullOrEmpty(_currentSongId) || _isPaused || _isLoading) return;

            // Wait for audio to first start before checking for end-of-song
            if (!_hasStartedPlaying)
            {
                if (_audioSource.isPlaying)
                    _hasStartedPlaying = true;
                return;
            }

            bool endOfSong = false;

            if (_isStreaming)
            {
                // Streaming ends only when the source has stopped within half a second of the
                // metadata duration. Example: for 180 s, the time must be at least 179.5.
                if (_audioSource.time >= _currentDuration - 0.5f && !_audioSource.isPlaying)
                {
                    endOfSong = true;
                }
            }
            else
            {
                // A full clip that has stopped after it started counts as finished; a RepeatOne
                // loop never stops, so it never reaches this point.
                if (_audioSource.clip != null && !_audioSource.isPlaying)
                {
                    endOfSong = true;
                }
            }

            if (endOfSong)
            {
                PlayNextSong();
            }
        }
        #endregion

        #region private api

        /// <summary>
        /// Returns the first match across playlists in order; a duplicate id in a later playlist is
        /// never returned.
        /// </summary>
        private SongData FindSongData(string songId)
        {
            if (_worldPlayList == null) return null;

            foreach (var album in _worldPlayList)
            {
                var song = album.songs?.Find(s => s.id == songId);
                if (song != null) return song;
            }

            return null;
        }
        /// <summary>
        /// Searches in the same order as FindSongData and returns the id of the first playlist
        /// holding the song.
        /// </summary>
        private string GetPlaylistIdForSong(string songId)
        {
            if (_worldPlayList == null) return null;

            foreach (var album in _worldPlayList)
            {
                var song = album.songs?.Find(s => s.id == songId);
                if (song != null) return album.playlist_id;
            }

            return null;
        }
        #endregion

    }


    #region data

    /// <summary>
    /// Serializable shapes for the playlist data read with Newtonsoft; fields marked JsonIgnore are
    /// filled at runtime only.
    /// </summary>
    [Serializable]
    public class WorldPlayListData
    {
        public string playlist_id;
        public string name;
        public List<SongData> songs;
    }
    [Serializable]
    public class SongData
    {
        public string id;
        public string name;
        public string resource_key;
        public SongMetadata metadata;
        public TimelineMetadata timeline_metadata;
        public ArtifactsData artifacts;
        /// <summary>
        /// Runtime clip, set by StartStreaming after a stream completes and is cached; it is not
        /// read or written as JSON.
        /// </summary>
        [JsonIgnore] public AudioClip clip;

        public void LoadAudioClip(AudioClip loadedClip)
        {
            clip = loadedClip;
        }

        /// <summary>
        /// Prefers the optimized artifact's specs, then the original's, then 0, which
        /// StartStreaming and GetPlaybackProgress replace with 180 s.
        /// </summary>
        [JsonIgnore]
        public float Duration
        {
            get
            {
                // Use optimized, fallback to original
                if (artifacts?.optimized?.technical_specs != null)
                    return artifacts.optimized.technical_specs.duration;
                if (artifacts?.original?.technical_specs != null)
                    return artifacts.original.technical_specs.duration;

                return 0f;
            }
        }

        /// <summary>
        /// Follows the same order as Duration and returns an empty string when neither artifact has
        /// specs.
        /// </summary>
        [JsonIgnore]
        public string Format
        {
            get
            {
                // Use optimized, fallback to original
                if (artifacts?.optimized?.technical_specs != null)
                    return artifacts.optimized.technical_specs.format;
                if (artifacts?.original?.technical_specs != null)
                    return artifacts.original.technical_specs.format;

                return string.Empty;
            }
        }
    }
    /// <summary>
    /// The technical_specs field duplicates artifact data; Duration and Format read only the
    /// artifacts.
    /// </summary>
    [Serializable]
    public class SongMetadata
    {
        public AIMetadata vr_mapping;
        public CustomMetadata custom;
        public string id;
        public string name;
        public string owner_id;
        // Optional duplicate technical specs – prefer artifacts.
        public TechnicalSpecs technical_specs;
    }
    [Serializable]
    public class AIMetadata
    {
        public string resource_key;
        public string status; // "COMPLETED", "ANALYZED", "FAILED", etc.
        public ErrorDetails error_details;
    }
    [Serializable]
    public class ErrorDetails
    {
        public string code;
        public string message;
    }
    [Serializable]
    public class CustomMetadata
    {
        public List<string> artStyle;
        public List<string> platforms;
    }
    [Serializable]
    public class TechnicalSpecs
    {
        public int bitrate;
        public int channels;
        public float duration; // seconds
        public string format;  // "InputFormat.OGG"
        public int sample_rate;
        public long size; // bytes
    }

    [Serializable]
    public class ArtifactsData
    {
        public ArtifactDetail optimized;
        public ArtifactDetail original;
    }
    [Serializable]
    public class ArtifactDetail
    {
        public string resource_key;
        public TechnicalSpecs technical_specs;
    }
    /// <summary>
    /// downloadedPath is set at runtime through SetTimeLinePath and is excluded from JSON.
    /// </summary>
    [Serializable]
    public class TimelineMetadata
    {
        public string status;
        public string resource_key;
        [JsonIgnore] public string downloadedPath;
        public void SetTimeLinePath(string timeLinePath)
        {
            downloadedPath = timeLinePath;
        }
    }
    #endregion
}
