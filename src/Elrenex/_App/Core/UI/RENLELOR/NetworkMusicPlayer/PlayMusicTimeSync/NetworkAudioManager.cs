using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Fusion;
using Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts;
using Elrenex.Core.GameState;
using Elrenex.Core.Ioc;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Features.Server.Sync;
using Elrenex.Shared.Datas;
using UnityEngine;
using VContainer;


namespace Elrenex._App.Core.UI.RENLELOR.NetworkMusicPlayer.PlayMusicTimeSync
{
    [Injectable(Scope.ROOT)]
    public class NetworkAudioManager : NetworkBehaviour
    {
        [Networked, OnChangedRender(nameof(SyncPlaybackToNetworkState))] 
        public NetworkString<_32> CurrentSongId { get; private set; }
        [Networked, OnChangedRender(nameof(SyncPlaybackToNetworkState))] 
        public NetworkBool IsPlaying { get; private set; }
        [Networked] 
        private TickTimer PlaybackTimer { get; set; }
        [Networked, OnChangedRender(nameof(OnLoopChanged))] 
        private NetworkBool LoopPlaylist { get; set; }
        [Networked] 
        private float RemainingTimeOnPause { get; set; }
        [Networked, OnChangedRender(nameof(OnRepeatModeValChanged))] 
        private int RepeatModeVal { get; set; }
        [Networked, OnChangedRender(nameof(OnIsShuffleChanged))] 
        private NetworkBool IsShuffle { get; set; }
        [Networked] 
        private NetworkBool IsPlaybackSettingsInitialized { get; set; }

        [Networked, OnChangedRender(nameof(OnNetSeekChanged))]
        private float NetSeekPercent { get; set; }

        [Networked, OnChangedRender(nameof(SyncPlaybackToNetworkState))]
        private int PlaybackVersion { get; set; }
        

        
        [Inject] private ProcessingManagerForDownload _processingManagerForDownload;
        [Inject] private ProcessingManagerForComponent _processingManagerForComponent;
        [Inject] private ElrenexApi _elrenexApi;
        
        // Events for clients/UI
        public static Action<string> OnSongPlayRequested;
        public static Action<TracksData> OnSongPlayed;
        public static Action OnSongPaused;
        public static Action OnSongStopped;
        public static Action<string> OnSongResumed;
        public static Action<float> OnSongSeeked;
        public static Action<string> OnGenreChanged;
        public static Action OnPermissionProvider;
        public static Action<int> OnRepeatModeChanged;
        public static Action<bool> OnShuffleChanged;
        
        public string _tracksIdPlaying;
        private string _lastPrewarmSongId;
        private int _lastPrewarmPlaybackVersion;
        
        Dictionary<string, TracksData> _tracksBySongId = new Dictionary<string, TracksData>();
        List<TracksData> _listSongs = new List<TracksData>();
        Dictionary<string, int> _dicSongIndexById = new Dictionary<string, int>();

        UsersRoomManager _usersRoomManager;
        [SerializeField]
        List<WorldPlayListData> _worldPlayLists = null;
        private int _currentIndex = -1;
        private readonly List<int> _shuffledIndices = new List<int>();
        private int _shufflePointer = -1;
        private float _lastPrevClickTime = -100f;
        private const float PREV_RESTART_THRESHOLD_SECONDS = 3f;
        private PlaylistDataStorage _playlistDataStorage;
        [SerializeField]
        private string _currentSongId;
        public void InitWorldPlayLists(List<WorldPlayListData> worldPlayList)
        {
            _worldPlayLists = worldPlayList;
            Debug.Log($"[NetworkAudioManager] InitWorldPlayLists called. Playlist Count: {(worldPlayList != null ? worldPlayList.Count : 0)}");

            // Rebuild the dictionaries so stale entries from a previous instance
            // can't mask the authoritative playlist.
            _tracksBySongId.Clear();
            _listSongs.Clear();
            _dicSongIndexById.Clear();
            _currentIndex = -1;
            _shuffledIndices.Clear();
            _shufflePointer = -1;

            if (_worldPlayLists != null)
            {
                int count = 0;
                foreach (var playlist in _worldPlayLists)
                {
                    if (playlist.songs == null) continue;
                    foreach (var song in playlist.songs)
                    {
                        var track = new TracksData
                        {
                            songId = song.id,
                            songName = song.name,
                            artistName = playlist.name,
                            fileName = song.resource_key,
                            genreName = (song.metadata != null && song.metadata.custom != null && song.metadata.custom.artStyle != null && song.metadata.custom.artStyle.Count > 0) 
                                        ? song.metadata.custom.artStyle[0] : "Default",
                            resource = null
                        };

                        _tracksBySongId[song.id] = track;
                        _listSongs.Add(track);
                        _dicSongIndexById[song.id] = count;
                        count++;

                        Debug.Log($"[NetworkAudioManager] Registered song mapping: ID={song.id}, Name={song.name}, Genre={track.genreName}");
                    }
                }
            }
        }
        public void EnsurePlaylistInitialized(List<WorldPlayListData> worldPlayList)
        {
            if (worldPlayList == null || worldPlayList.Count == 0)
                return;

            int expectedSongCount = 0;
            foreach (var playlist in worldPlayList)
            {
                if (playlist?.songs != null)
                    expectedSongCount += playlist.songs.Count;
            }

            if (_listSongs.Count >= expectedSongCount)
                return;

            InitWorldPlayLists(worldPlayList);
        }
        void OnDestroy()
        {
            WorldMusicPlayer.OnSongPlaybackFailed -= OnMusicPlayerPlaybackFailed;
            PlaylistDataStorage.OnPlayListLoaded -= OnPlayListLoadedHandler;
            if (_usersRoomManager != null)
            {
                _usersRoomManager.OnChangeControlAuthority -= OnListenerChangeControlAuthority;
            }
        }
        private void OnPlayListLoadedHandler(List<WorldPlayListData> playlists)
        {
            EnsurePlaylistInitialized(playlists);
        }

        private void OnMusicPlayerPlaybackFailed(string songId)
        {
            if (string.Equals(CurrentSongId.ToString(), songId, StringComparison.OrdinalIgnoreCase))
            {
                Debug.LogWarning($"[NetworkAudioManager] Playback failed for song {songId}. Pausing network playback timer.");
                if (Object != null && Object.HasStateAuthority)
                {
                    PauseCurrentSong();
                }
                else
                {
                    OnSongPaused?.Invoke();
                }
            }
        }

        public override async void Spawned()
        {
            WorldMusicPlayer.OnSongPlaybackFailed += OnMusicPlayerPlaybackFailed;
            PlaylistDataStorage.OnPlayListLoaded += OnPlayListLoadedHandler;
            var localPlaylistStorage = FindObjectOfType<PlaylistDataStorage>();
            if (localPlaylistStorage != null)
            {
                EnsurePlaylistInitialized(localPlaylistStorage.WorldPlayList);
            }
            if (Object.HasStateAuthority)
            {
                // Reset networked state on Host
                IsPlaying = false;
                RepeatModeVal = (int)RepeatMode.RepeatAll;
                LoopPlaylist = false;
                IsShuffle = false;
                OnRepeatModeChanged?.Invoke(RepeatModeVal);
                OnShuffleChanged?.Invoke(IsShuffle);
                RemainingTimeOnPause = 0f;
                CurrentSongId = string.Empty;
                
                localPlaylistStorage?.CheckAndTriggerAutoplay();
            }
            else
            {
                // On client, trigger synchronization callback
                OnRepeatModeChanged?.Invoke(RepeatModeVal);
                OnShuffleChanged?.Invoke(IsShuffle);
                SyncPlaybackToNetworkState();
            }

            _usersRoomManager = FindObjectOfType<UsersRoomManager>();

            try
            {
                await UniTask.WaitUntil(() =>
                {
                    return _usersRoomManager != null &&
                           _usersRoomManager.Object != null &&
                           _usersRoomManager.Object.IsValid;
                }, cancellationToken: this.GetCancellationTokenOnDestroy());

                if (_usersRoomManager.ControlAuthority == Runner.LocalPlayer)
                {
                    SetControlPermissionProvider();
                }

                _usersRoomManager.OnChangeControlAuthority += OnListenerChangeControlAuthority;
            }
            catch (OperationCanceledException)
            {
                
            }
        }
        void OnListenerChangeControlAuthority(PlayerRef playerRef)
        {
            if (playerRef == Runner.LocalPlayer)
            {
                SetControlPermissionProvider();
            }
        }

        public override void FixedUpdateNetwork()
        {
            // Only Host/StateAuthority handles timer expiration and auto next
            if (!Object.HasStateAuthority)
                return;
            if(IsPlaying == false)
                return;

            if (PlaybackTimer.Expired(Runner))
            {
                var repeatMode = (Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts.RepeatMode)RepeatModeVal;
                Debug.Log($"[NetworkAudioManager] PlaybackTimer expired. Repeat={repeatMode}");

                if (repeatMode == Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts.RepeatMode.RepeatOne)
                {
                    float songDur = GetSongDuration(CurrentSongId.ToString());
                    if (songDur <= 0f)
                    {
                        songDur = 180f; // fallback duration
                    }
                    PlaybackTimer = TickTimer.CreateFromSeconds(Runner, songDur);
                    PlaybackVersion++;
                }
                else if (repeatMode == Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts.RepeatMode.RepeatAll)
                {
                    AdvanceToNext();
                }
                else
                {
                    Stop();
                }
            }
            else
            {
                // Update RemainingTimeOnPause while playing so it's synchronized if paused
                if (PlaybackTimer.IsRunning)
                {
                    RemainingTimeOnPause = PlaybackTimer.RemainingTime(Runner) ?? 0f;
                }
            }
        }

        private void AdvanceToNext()
        {
            if (!HasSongs())
            {
                Stop();
                return;
            }

            int nextIndex;
            if (IsShuffle)
            {
                nextIndex = GetNextShuffleIndex();
                if (nextIndex < 0)
                {
                    Stop();
                    return;
                }
            }
            else
            {
                nextIndex = _currentIndex >= 0 ? _currentIndex + 1 : 0;
                if (nextIndex >= _listSongs.Count)
                {
                    nextIndex = 0;
                }
            }

            PlaySongInternal(_listSongs[nextIndex].songId, nextIndex);
        }

        void OnLoopChanged()
        {
            Debug.Log($"[NetworkAudioManager] LoopPlaylist changed to: {LoopPlaylist}");
        }

        void OnRepeatModeValChanged()
        {
            Debug.Log($"[NetworkAudioManager] RepeatMode changed to: {RepeatModeVal}");
            if (Object.HasStateAuthority)
            {
                // Sync LoopPlaylist internal flag with the repeat mode setting
                LoopPlaylist = RepeatModeVal == (int)RepeatMode.RepeatOne;
            }
            OnRepeatModeChanged?.Invoke(RepeatModeVal);
        }

        void OnIsShuffleChanged()
        {
            Debug.Log($"[NetworkAudioManager] IsShuffle changed to: {IsShuffle}");
            OnShuffleChanged?.Invoke(IsShuffle);
        }

        public void SetControlPermissionProvider()
        {
            Debug.Log("[NetworkAudioManager] SetControlPermissionProvider invoked");
            OnPermissionProvider?.Invoke();
        }

        // Accessor for local WorldMusicPlayer instance via network-anchored manager object
        private PlaylistDataStorage GetPlaylistDataStorage()
        {
            if (_playlistDataStorage == null)
            {
                _playlistDataStorage = FindObjectOfType<PlaylistDataStorage>();
            }
            return _playlistDataStorage;
        }

        private WorldMusicPlayer GetMusicPlayer()
        {
            var playlistStorage = GetPlaylistDataStorage();
            return playlistStorage != null ? playlistStorage.MusicPlayer : null;
        }

        /// <summary>
        /// Adds a newly pushed or cached song to the networked playlist mapping.
        ///
        /// If the added song is the song already networked as "currently playing",
        /// <see cref="SyncPlaybackToNetworkState"/> is re-run so the local player catches up.
        ///
        /// When playNow is true, a synchronized <see cref="PlaySong(System.String)"/> is requested.
        /// </summary>
        public void AddNewSong(SongData song, string playlistId = null, bool playNow = false)
        {
            string role = Object != null && Object.HasStateAuthority ? "Host" : "Client";
            if (song == null || string.IsNullOrEmpty(song.id))
            {
                Debug.LogWarning($"[NetworkAudioManager:{role}] AddNewSong: song is null or has no id. Skip.");
                return;
            }

            Debug.Log($"[NetworkAudioManager:{role}] AddNewSong ▶ id={song.id}, name='{song.name}', " +
                      $"playlistId={(string.IsNullOrEmpty(playlistId) ? "<null>" : playlistId)}, playNow={playNow}, " +
                      $"currentListSongs={_listSongs.Count}, currentSongId={CurrentSongId.ToString()}, isPlaying={IsPlaying}");

            if (_tracksBySongId.ContainsKey(song.id))
            {
                Debug.Log($"[NetworkAudioManager:{role}] AddNewSong: song {song.id} already registered (dedup). " +
                          $"playNow={playNow}.");
                if (playNow)
                {
                    PlaySong(song.id);
                }
                return;
            }

            var playlistStorage = GetPlaylistDataStorage();
            if (playlistStorage == null)
            {
                Debug.LogWarning($"[NetworkAudioManager:{role}] AddNewSong: PlaylistDataStorage not found. Skip.");
                return;
            }

            string resolvedPlaylistId = playlistStorage.AddNewSong(song, playlistId);
            if (string.IsNullOrEmpty(resolvedPlaylistId))
            {
                Debug.LogWarning($"[NetworkAudioManager:{role}] AddNewSong: storage merge failed (returned null). Skip.");
                return;
            }

            string playlistName = string.Empty;
            if (_worldPlayLists != null)
            {
                var pl = _worldPlayLists.Find(p => p != null && p.playlist_id == resolvedPlaylistId);
                if (pl != null)
                {
                    playlistName = pl.name;
                }
                else
                {
                    Debug.LogWarning($"[NetworkAudioManager:{role}] AddNewSong: resolvedPlaylistId=" +
                                     $"{resolvedPlaylistId} not visible in _worldPlayLists (reference mismatch?). " +
                                     "artistName left empty.");
                }
            }
            else
            {
                // _worldPlayLists can be null if InitWorldPlayLists was never invoked on this
                // client — the duration lookup below will then return 0 for this song.
                Debug.LogWarning($"[NetworkAudioManager:{role}] AddNewSong: _worldPlayLists is null — " +
                                 $"GetSongDuration will not resolve {song.id}. Was InitWorldPlayLists called?");
            }

            var track = new TracksData
            {
                songId = song.id,
                songName = song.name,
                artistName = playlistName,
                fileName = song.resource_key,
                genreName = (song.metadata != null
                             && song.metadata.custom != null
                             && song.metadata.custom.artStyle != null
                             && song.metadata.custom.artStyle.Count > 0)
                            ? song.metadata.custom.artStyle[0] : "Default",
                resource = null
            };

            int newIndex = _listSongs.Count;
            _dicSongIndexById[song.id] = newIndex;
            _listSongs.Add(track);
            _tracksBySongId[song.id] = track;

            float addedDuration = GetSongDuration(song.id);
            Debug.Log($"[NetworkAudioManager:{role}] AddNewSong ✔ registered song {song.id} " +
                      $"(name='{song.name}', artist='{playlistName}', genre='{track.genreName}', index={newIndex}). " +
                      $"Total listSongs={_listSongs.Count}, resolvedDuration={addedDuration:0.00}s.");
            if (addedDuration <= 0f)
            {
                Debug.LogWarning($"[NetworkAudioManager:{role}] AddNewSong: duration for {song.id} resolved to 0 — " +
                                 "playback timer would be 0 when this song plays. Check artifacts/_worldPlayLists sharing.");
            }

            bool isCurrentNetworkedSong = string.Equals(song.id, CurrentSongId.ToString(), StringComparison.Ordinal);
            if (isCurrentNetworkedSong)
            {
                Debug.Log($"[NetworkAudioManager:{role}] AddNewSong: added song IS the current networked song " +
                          $"(CurrentSongId={CurrentSongId.ToString()}, isPlaying={IsPlaying}) → reconciling playback to catch up (race fix).");
                SyncPlaybackToNetworkState();
            }

            if (playNow && !isCurrentNetworkedSong)
            {
                Debug.Log($"[NetworkAudioManager:{role}] AddNewSong: playNow=true → requesting synced PlaySong({song.id}).");
                PlaySong(song.id);
            }
        }

        // ======================== LOOPER ========================
        public string GetGenreNameCurrent()
        {
            string songIdPlaying = CurrentSongId.ToString();
            if (!_tracksBySongId.TryGetValue(songIdPlaying, out var tracksData))
            {
                Debug.LogWarning($"[NetworkAudioManager] SongId {songIdPlaying} not found in dictionary.");
                return null;
            }

            if (string.Equals(_tracksIdPlaying, songIdPlaying))
            {
                return tracksData.genreName;
            }
            else
            {
                return null;
            }
        }

        // ======================== GET DURATION ========================
        public float GetSongDuration(string songId)
        {
            if (_worldPlayLists == null)
                return 0f;

            foreach (var playlist in _worldPlayLists)
            {
                if (playlist.songs != null)
                {
                    var song = playlist.songs.Find(s => s.id == songId);
                    if (song != null && song.Duration > 0f)
                    {
                        return song.Duration;
                    }
                }
            }

            Debug.LogWarning($"[NetworkAudioManager] GetSongDuration: SongId {songId} duration not found.");
            return 0f;
        }

        // ======================== GET CURRENT TIME & LENGTH ========================
        public (bool result, float current, float length) GetCurrentTimeAndLength()
        {
            string currentSongId = CurrentSongId.ToString();

            if (string.IsNullOrEmpty(currentSongId))
            {
                return (false, 0f, 0f);
            }

            // Ki?m tra xem bŕi hát hi?n t?i có b? l?i khőng
            var playlistStorage = GetPlaylistDataStorage();
            if (playlistStorage != null && playlistStorage.Downloader != null)
            {
                var status = playlistStorage.Downloader.GetStatusForSong(currentSongId);
                if (status == DownloadStatus.Failed)
                {
                    return (false, 0f, 0f);
                }
            }

            float duration = GetSongDuration(currentSongId);
            if (duration <= 0f)
            {
                return (false, 0f, 0f);
            }

            float elapsed = 0f;
            if (IsPlaying)
            {
                float remaining = PlaybackTimer.RemainingTime(Runner) ?? 0f;
                elapsed = Mathf.Clamp(duration - remaining, 0f, duration);
            }
            else
            {
                elapsed = Mathf.Clamp(duration - RemainingTimeOnPause, 0f, duration);
            }
            
            return (true, elapsed, duration);
        }


        /// <summary>
        /// Reconciles the networked playback state with the local MusicPlayer
        /// and raises the matching UI callbacks.
        /// </summary>
        private void SyncPlaybackToNetworkState()
        {
            string songId = CurrentSongId.ToString();
            Debug.Log($"[NetworkAudioManager] SyncPlaybackToNetworkState: SongId={songId}, IsPlaying={IsPlaying}");

            NotifySongPlayRequestedFromNetworkState(songId);
            
            var musicPlayer = GetMusicPlayer();
            if (musicPlayer != null)
            {
                if (!string.IsNullOrEmpty(songId))
                {
                    // Load song if different
                    if (musicPlayer.CurrentSongId != songId)
                    {
                        Debug.Log($"[NetworkAudioManager] Sync Playback: play song {songId}");
                        musicPlayer.PlaySong(songId);
                    }

                    // Sync seek/time if not currently loading
                    if (!musicPlayer.IsLoading)
                    {
                        var playbackTime = GetCurrentTimeAndLength();
                        bool hasPlaybackTime = playbackTime.result;
                        float expectedTime = playbackTime.current;

                        if (hasPlaybackTime)
                        {
                            float current = musicPlayer.GetPlaybackProgress().Item1;

                            // If drifting by more than 0.5s, seek to matched expectedTime
                            if (Mathf.Abs(current - expectedTime) > 0.5f)
                            {
                                Debug.Log($"[NetworkAudioManager] Sync Playback: seek from {current} to {expectedTime}");
                                musicPlayer.SeekTo(expectedTime);
                            }
                        }

                        // Sync resume/pause
                        if (IsPlaying)
                        {
                            // If MusicPlayer's AudioSource is not playing, resume it
                            var source = musicPlayer.GetComponent<AudioSource>();
                            if (source != null && !source.isPlaying)
                            {
                                Debug.Log($"[NetworkAudioManager] Sync Playback: resume playing");
                                musicPlayer.ResumeCurrentPlayback();
                            }
                        }
                        else
                        {
                            // Pause local playback if network state is paused (only if this song was active)
                            if (musicPlayer.CurrentSongId == songId)
                            {
                                Debug.Log($"[NetworkAudioManager] Sync Playback: pause playing");
                                musicPlayer.PauseCurrentPlayback();
                            }
                        }
                    }
                }
                else
                {
                    // Song is empty, stop
                    Debug.Log($"[NetworkAudioManager] Sync Playback: stop playing");
                    musicPlayer.StopCurrentPlayback();
                }
            }

            // Execute UI event callbacks based on state
            if (!string.IsNullOrEmpty(songId))
            {
                if (_tracksBySongId.TryGetValue(songId, out var tracksData))
                {
                    _tracksIdPlaying = songId;

                    if (IsPlaying)
                    {
                        Debug.Log($"[NetworkAudioManager] Callback: song playing/resumed SongId={songId}");
                        OnSongPlayed?.Invoke(tracksData);
                        OnSongResumed?.Invoke(tracksData.genreName);
                        OnGenreChanged?.Invoke(tracksData.genreName);
                    }
                    else
                    {
                        Debug.Log($"[NetworkAudioManager] Callback: song paused SongId={songId}");
                        OnSongPaused?.Invoke();
                    }
                }
                else
                {
                    Debug.LogWarning($"[NetworkAudioManager] SyncPlaybackToNetworkState: TracksData not found for SongId={songId}");
                }
            }
            else
            {
                Debug.Log($"[NetworkAudioManager] Callback: stopped (no song)");
                OnSongStopped?.Invoke();
            }
        }

        private void NotifySongPlayRequestedFromNetworkState(string songId)
        {
            if (string.IsNullOrEmpty(songId) || !IsPlaying)
                return;

            if (string.Equals(_lastPrewarmSongId, songId, StringComparison.Ordinal)
                && _lastPrewarmPlaybackVersion == PlaybackVersion)
            {
                return;
            }

            _lastPrewarmSongId = songId;
            _lastPrewarmPlaybackVersion = PlaybackVersion;
            OnSongPlayRequested?.Invoke(songId);
        }

        private void OnNetSeekChanged()
        {
            string songId = CurrentSongId.ToString();
            if (string.IsNullOrEmpty(songId)) 
                return;

            float duration = GetSongDuration(songId);
            if (duration > 0f)
            {
                var musicPlayer = GetMusicPlayer();
                if (musicPlayer != null)
                {
                    float targetSeekTime = Mathf.Clamp01(NetSeekPercent) * duration;
                    Debug.Log($"[NetworkAudioManager] Callback: seek to percent={NetSeekPercent}, time={targetSeekTime}");
                    musicPlayer.SeekTo(targetSeekTime);
                }
            }
            OnSongSeeked?.Invoke(NetSeekPercent);
        }

        private void Stop()
        {
            if (!Object.HasStateAuthority)
                return;

            Debug.Log("[NetworkAudioManager] Stop executed on StateAuthority Host");
            IsPlaying = false;
            CurrentSongId = string.Empty;
            RemainingTimeOnPause = 0f;
            PlaybackTimer = TickTimer.None;
        }

        /// <summary>
        /// Sets the networked LoopPlaylist flag (state authority only).
        /// Prefer <see cref="Repeat"/>/<see cref="Shuffle"/> for explicit mode control.
        /// </summary>
        public void SetLooping(bool loop)
        {
            if (Object == null || !Object.HasStateAuthority)
                return;

            Debug.Log($"[NetworkAudioManager] SetLooping: {loop}");
            LoopPlaylist = loop;
        }

        // ======================== RPC CALLS ========================
        
        // Play current song ID RPC: Call has LocalAuthority (Client) -> StateAuthority (Host) executes
        [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
        public void RPC_PlayCurrentSong(NetworkString<_32> songId)
        {
            if (!Object.HasStateAuthority)
                return;

            int index = _listSongs.FindIndex(s => string.Equals(s.songId, songId.ToString(), StringComparison.Ordinal));
            PlaySongInternal(songId.ToString(), index);
        }

        private void PlaySongInternal(string songId, int index)
        {
            if (!Object.HasStateAuthority) return;

            float duration = GetSongDuration(songId);
            if (duration <= 0f)
            {
                duration = 180f; // fallback duration
            }

            Debug.Log($"[NetworkAudioManager] PlaySongInternal: SongId={songId}, Index={index}, Duration={duration}");

            OnSongPlayRequested?.Invoke(songId);

            if (index >= 0)
            {
                _currentIndex = index;
            }
            CurrentSongId = songId;
            PlaybackTimer = TickTimer.CreateFromSeconds(Runner, duration);
            RemainingTimeOnPause = 0f;
            IsPlaying = true;
            PlaybackVersion++;
        }

        // Pause RPC
        [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
        public void RPC_Pause()
        {
            if (!Object.HasStateAuthority)
                return;

            if (!IsPlaying)
                return;

            RemainingTimeOnPause = PlaybackTimer.RemainingTime(Runner) ?? 0f;
            PlaybackTimer = TickTimer.None;
            IsPlaying = false;
            
            Debug.Log($"[NetworkAudioManager] RPC_Pause: Paused playback. RemainingTimeOnPause={RemainingTimeOnPause}");
        }

        // Resume RPC
        [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
        public void RPC_Resume()
        {
            if (!Object.HasStateAuthority)
                return;

            if (IsPlaying)
                return;

            float fullDuration = GetSongDuration(CurrentSongId.ToString());
            float resumeTime = RemainingTimeOnPause > 0 ? RemainingTimeOnPause : fullDuration;

            Debug.Log($"[NetworkAudioManager] RPC_Resume: Resuming playback at resumeTime={resumeTime}");

            PlaybackTimer = TickTimer.CreateFromSeconds(Runner, resumeTime);
            RemainingTimeOnPause = 0f;
            IsPlaying = true;
        }

        // Stop RPC
        [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
        public void RPC_Stop()
        {
            Debug.Log("[NetworkAudioManager] RPC_Stop invoked");
            RPC_Pause();
            Stop(); // Call host/network state stop
        }

        // Set RepeatMode RPC
        [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
        public void RPC_SetRepeatMode(int mode)
        {
            if (!Object.HasStateAuthority)
                return;

            Debug.Log($"[NetworkAudioManager] RPC_SetRepeatMode: mode={mode}");
            RepeatModeVal = mode;
            
            // Sync LoopPlaylist internal field with the repeat mode
            LoopPlaylist = (mode == (int)RepeatMode.RepeatOne);
        }

        // Set Shuffle RPC
        [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
        public void RPC_SetShuffle(bool shuffle)
        {
            if (!Object.HasStateAuthority)
                return;

            Debug.Log($"[NetworkAudioManager] RPC_SetShuffle: shuffle={shuffle}");
            IsShuffle = shuffle;

            if (shuffle)
            {
                // Generate shuffled queue starting from the currently playing song
                int currentIdx = _currentIndex >= 0 ? _currentIndex : 0;
                GenerateShuffledQueue(currentIdx);
            }
            else
            {
                _shuffledIndices.Clear();
                _shufflePointer = -1;
            }
        }


        // Seek song RPC (Percent from 0.0 to 1.0)
        [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
        public void RPC_SeekSongToPercent(float percent)
        {
            if (!Object.HasStateAuthority)
                return;

            if (string.IsNullOrEmpty(CurrentSongId.ToString()))
                return;

            float duration = GetSongDuration(CurrentSongId.ToString());
            float targetTime = percent * duration;
            float remainingTime = duration - targetTime;
            
            Debug.Log($"[NetworkAudioManager] RPC_SeekSongToPercent: percent={percent}, targetTime={targetTime}, remainingTime={remainingTime}, IsPlaying={IsPlaying}");

            if (IsPlaying)
            {
                PlaybackTimer = TickTimer.CreateFromSeconds(Runner, remainingTime);
                RemainingTimeOnPause = 0f;
            }
            else
            {
                PlaybackTimer = TickTimer.None;
                RemainingTimeOnPause = remainingTime;
            }

            NetSeekPercent = percent;
            PlaybackVersion++;

            // On server/self trigger callback immediately
            OnNetSeekChanged();
        }

        // Initialization RPC: Mark playback settings as initialized
        [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
        public void RPC_SetPlaybackSettingsInitialized(bool initialized)
        {
            if (!Object.HasStateAuthority)
                return;

            IsPlaybackSettingsInitialized = initialized;
            Debug.Log($"[NetworkAudioManager] IsPlaybackSettingsInitialized set to {initialized}");
        }

        /// <summary>
        /// Marks the networked session's playback settings (Shuffle, Repeat Mode) as configured.
        /// </summary>
        public void MarkPlaybackSettingsInitialized()
        {
            if (Object != null)
            {
                RPC_SetPlaybackSettingsInitialized(true);
            }
        }


        // Shuffle accessor
        public bool Shuffle
        {
            get => IsShuffle;
            set
            {
                if (Object != null)
                {
                    Debug.Log($"[NetworkAudioManager] Request SetShuffle: {value}");
                    RPC_SetShuffle(value);
                }
            }
        }

        // Repeat Mode accessor
        public RepeatMode Repeat
        {
            get => (RepeatMode)RepeatModeVal;
            set
            {
                if (Object != null)
                {
                    Debug.Log($"[NetworkAudioManager] Request SetRepeatMode: {value}");
                    RPC_SetRepeatMode((int)value);
                }
            }
        }

        // ======================== UI CONTROLS (Local requests / RPC wrappers) ========================

        public void PlaySong(string songId)
        {
            if (string.IsNullOrEmpty(songId))
            {
                Debug.LogWarning("[NetworkAudioManager] songId is null or empty. Skip PlaySong.");
                return;
            }

            // Synchronize current index so Next() / Prev() track local state correctly
            int newIndex = _listSongs.FindIndex(s => string.Equals(s.songId, songId, StringComparison.Ordinal));
            if (newIndex >= 0)
            {
                _currentIndex = newIndex;
                
                // Keep shuffle queue index synchronized if shuffled
                if (Shuffle)
                {
                    if (_shuffledIndices.Count != _listSongs.Count)
                    {
                        GenerateShuffledQueue(_currentIndex);
                    }
                    else
                    {
                        int pos = _shuffledIndices.IndexOf(_currentIndex);
                        if (pos >= 0)
                        {
                            _shufflePointer = pos;
                        }
                        else
                        {
                            GenerateShuffledQueue(_currentIndex);
                        }
                    }
                }
            }

            Debug.Log($"[NetworkAudioManager] PlaySong request: SongId={songId}, index={_currentIndex}");
            OnSongPlayRequested?.Invoke(songId);
            RPC_PlayCurrentSong(songId);
        }

        public void PauseCurrentSong()
        {
            Debug.Log("[NetworkAudioManager] PauseCurrentSong requested");
            Pause();
        }
        
        public void ResumeCurrentSong()
        {
            Debug.Log("[NetworkAudioManager] ResumeCurrentSong requested");
            if (string.IsNullOrEmpty(CurrentSongId.ToString()))
            {
                Debug.Log("[NetworkAudioManager] CurrentSongId is empty during resume. Playing from index or fallback.");
                if (_currentIndex >= 0 && _currentIndex < _listSongs.Count)
                {
                    PlayByIndex(_currentIndex);
                }
                else if (_listSongs.Count > 0)
                {
                    PlayByIndex(0);
                }
            }
            else
            {
                Resume();
            }
        }
        
        public void StopCurrentSong()
        {
            Debug.Log("[NetworkAudioManager] StopCurrentSong requested");
            RPC_Stop();
        }
        
        public void Next()
        {
            RPC_Next();
        }
        
        public void Prev()
        {
            RPC_Prev();
        }
        private bool IsSongFailed(string songId)
        {
            if (string.IsNullOrEmpty(songId)) return true;
            var playlistStorage = GetPlaylistDataStorage();
            return playlistStorage != null && playlistStorage.Downloader != null && playlistStorage.Downloader.GetStatusForSong(songId) == DownloadStatus.Failed;
        }

        [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
        public void RPC_Next()
        {
            if (!Object.HasStateAuthority)
                return;

            if (!HasSongs())
            {
                Debug.LogWarning("[NetworkAudioManager] Song list is empty. Cannot go Next.");
                return;
            }

            if (_currentIndex < 0)
            {
                string curId = CurrentSongId.ToString();
                if (!string.IsNullOrEmpty(curId))
                {
                    _currentIndex = _listSongs.FindIndex(s => string.Equals(s.songId, curId, StringComparison.Ordinal));
                }
            }

            Debug.Log($"[NetworkAudioManager] Next requested. CurrentIndex={_currentIndex}, Repeat={Repeat}, Shuffle={Shuffle}");

            // Repeat One: replay current song (skipping if failed)
            if (Repeat == RepeatMode.RepeatOne && _currentIndex >= 0)
            {
                var currentTrack = _listSongs[_currentIndex];
                if (!IsSongFailed(currentTrack.songId))
                {
                    Debug.Log("[NetworkAudioManager] Next: RepeatOne active, replaying same index");
                    PlayByIndex(_currentIndex);
                    return;
                }
            }

            if (Shuffle)
            {
                // Shuffle: advance in pre-generated shuffled queue
                int nextIndex = GetNextShuffleIndex();
                if (nextIndex >= 0)
                {
                    Debug.Log($"[NetworkAudioManager] Next: Shuffle active, selected index {nextIndex}");
                    PlayByIndex(nextIndex);
                    return;
                }
                else
                {
                    Debug.Log("[NetworkAudioManager] Next: End of shuffle queue. Stopping.");
                    Stop();
                    return;
                }
            }
            else
            {
                // Normal mode: advance sequentially, skipping failed songs
                int attempts = 0;
                int nextIndex = _currentIndex;
                while (attempts < _listSongs.Count)
                {
                    nextIndex = nextIndex >= 0 ? nextIndex + 1 : 0;
                    if (nextIndex >= _listSongs.Count)
                    {
                        if (Repeat == RepeatMode.RepeatAll)
                        {
                            nextIndex = 0;
                        }
                        else
                        {
                            Debug.Log("[NetworkAudioManager] Next: Reached end of playlist. No RepeatAll. Stopping.");
                            Stop();
                            return;
                        }
                    }

                    if (!IsSongFailed(_listSongs[nextIndex].songId))
                    {
                        PlayByIndex(nextIndex);
                        return;
                    }
                    attempts++;
                }
                // If all songs fail, stop.
                Stop();
            }
        }

        [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
        public void RPC_Prev()
        {
            if (!Object.HasStateAuthority)
                return;

            if (!HasSongs())
            {
                Debug.LogWarning("[NetworkAudioManager] Song list is empty. Cannot go Prev.");
                return;
            }

            // 1) CHECK ELAPSED TIME FOR "PREVIOUS BUTTON BEHAVIOR (RESTART VS SKIP)"
            var (isInitialized, elapsedTime, _) = GetCurrentTimeAndLength();
            float currentRealtime = Runner.SimulationTime;
            float timeSinceLastClick = currentRealtime - _lastPrevClickTime;
            
            // Cập nh?t th?i gian b?m Prev cu?i cůng
            _lastPrevClickTime = currentRealtime;

            if (isInitialized && elapsedTime > PREV_RESTART_THRESHOLD_SECONDS && timeSinceLastClick > PREV_RESTART_THRESHOLD_SECONDS)
            {
                Debug.Log($"[NetworkAudioManager] Prev: Elapsed time ({elapsedTime:F1}s) > threshold ({PREV_RESTART_THRESHOLD_SECONDS}s). Restarting current song from 0:00.");
                SeekSongToPercent(0f);
                return;
            }

            if (_currentIndex < 0)
            {
                string curId = CurrentSongId.ToString();
                if (!string.IsNullOrEmpty(curId))
                {
                    _currentIndex = _listSongs.FindIndex(s => string.Equals(s.songId, curId, StringComparison.Ordinal));
                }
            }

            Debug.Log($"[NetworkAudioManager] Prev requested. CurrentIndex={_currentIndex}, Repeat={Repeat}, Shuffle={Shuffle}");

            // 2) REPEAT ONE: RESTART CURRENT SONG
            if (Repeat == RepeatMode.RepeatOne && _currentIndex >= 0)
            {
                SeekSongToPercent(0f);
                return;
            }

            if (Shuffle)
            {
                if (_shufflePointer <= 0)
                {
                    Debug.Log("[NetworkAudioManager] Prev: At position 0 of shuffle queue. No previous song. Restarting song at 0:00.");
                    SeekSongToPercent(0f);
                    return;
                }

                // 3) SHUFFLE: RECEDE IN PRE-GENERATED SHUFFLED QUEUE (SKIPPING FAILED)
                int prevIndex = GetPrevShuffleIndex();
                if (prevIndex >= 0)
                {
                    PlayByIndex(prevIndex);
                    return;
                }
                else
                {
                    SeekSongToPercent(0f);
                    return;
                }
            }
            else
            {
                // 4) NORMAL MODE: RECEDE SEQUENTIALLY (SKIPPING FAILED)
                if (_currentIndex <= 0)
                {
                    Debug.Log("[NetworkAudioManager] Prev: At index 0 of playlist. No previous song. Restarting song at 0:00.");
                    SeekSongToPercent(0f);
                    return;
                }

                int attempts = 0;
                int prevIndex = _currentIndex;
                while (attempts < _listSongs.Count)
                {
                    prevIndex--;
                    if (prevIndex < 0)
                    {
                        SeekSongToPercent(0f);
                        return;
                    }

                    if (!IsSongFailed(_listSongs[prevIndex].songId))
                    {
                        PlayByIndex(prevIndex);
                        return;
                    }
                    attempts++;
                }
                SeekSongToPercent(0f);
            }
        }

        private void PlayByIndex(int index)
        {
            if (!HasSongs())
            {
                Debug.LogWarning("[NetworkAudioManager] Song list is empty. Cannot play by index.");
                return;
            }
            if (index < 0 || index >= _listSongs.Count)
            {
                Debug.LogWarning($"[NetworkAudioManager] Index out of range: {index}");
                return;
            }

            var track = _listSongs[index];
            if (track == null)
            {
                Debug.LogWarning($"[NetworkAudioManager] Song at index {index} is null.");
                return;
            }

            Debug.Log($"[NetworkAudioManager] PlayByIndex: Index={index}, SongId={track.songId}, Name={track.songName}");
            PlaySongInternal(track.songId, index);
        }

        private void GenerateShuffledQueue(int startIndex = -1)
        {
            _shuffledIndices.Clear();
            if (!HasSongs())
            {
                _shufflePointer = -1;
                return;
            }

            // 1. Build original queue and Fisher-Yates shuffle
            for (int i = 0; i < _listSongs.Count; i++)
            {
                _shuffledIndices.Add(i);
            }

            for (int i = _shuffledIndices.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                int temp = _shuffledIndices[i];
                _shuffledIndices[i] = _shuffledIndices[j];
                _shuffledIndices[j] = temp;
            }

            // 2. Move current playing song to index 0 of shuffled queue so it acts as its starting point
            if (startIndex >= 0 && startIndex < _listSongs.Count)
            {
                int foundPos = _shuffledIndices.IndexOf(startIndex);
                if (foundPos >= 0)
                {
                    // Swap the found position to index 0 so startIndex is the current pointer
                    _shuffledIndices[foundPos] = _shuffledIndices[0];
                    _shuffledIndices[0] = startIndex;
                }
            }

            _shufflePointer = 0;
        }

        private void GenerateShuffledQueueAvoidFirst(int avoidIndex)
        {
            GenerateShuffledQueue(-1);
            // Ensure the first entry is not avoidIndex if possible
            if (_shuffledIndices.Count > 1 && _shuffledIndices[0] == avoidIndex)
            {
                // Swap first element with a random position
                int k = UnityEngine.Random.Range(1, _shuffledIndices.Count);
                int temp = _shuffledIndices[0];
                _shuffledIndices[0] = _shuffledIndices[k];
                _shuffledIndices[k] = temp;
            }
            _shufflePointer = 0;
        }

        private int GetNextShuffleIndex()
        {
            if (!HasSongs())
                return -1;

            if (_shuffledIndices.Count == 0 || _shuffledIndices.Count != _listSongs.Count)
            {
                int currentIdx = _currentIndex >= 0 ? _currentIndex : 0;
                GenerateShuffledQueue(currentIdx);
            }

            if (_shuffledIndices.Count == 0)
                return -1;

            // Advance pointer until reaching a valid, non-failed song (or queue ends)
            int attempts = 0;
            while (attempts < _listSongs.Count)
            {
                _shufflePointer++;
                if (_shufflePointer >= _shuffledIndices.Count)
                {
                    if (Repeat == RepeatMode.RepeatAll)
                    {
                        // Reshuffle and avoid repeating the same song immediately at the boundary
                        int lastIdx = _shuffledIndices.Count > 0 && (_shufflePointer - 1) >= 0 
                                      ? _shuffledIndices[Mathf.Min(_shufflePointer - 1, _shuffledIndices.Count - 1)] 
                                      : (_currentIndex >= 0 ? _currentIndex : 0);
                        GenerateShuffledQueueAvoidFirst(lastIdx);
                    }
                    else
                    {
                        return -1; // End of queue, no RepeatAll
                    }
                }

                int songIndex = _shuffledIndices[_shufflePointer];
                if (songIndex >= 0 && songIndex < _listSongs.Count && !IsSongFailed(_listSongs[songIndex].songId))
                {
                    return songIndex;
                }
                attempts++;
            }
            return -1;
        }

        private int GetPrevShuffleIndex()
        {
            if (!HasSongs())
                return -1;

            if (_shuffledIndices.Count == 0 || _shuffledIndices.Count != _listSongs.Count)
            {
                int currentIdx = _currentIndex >= 0 ? _currentIndex : 0;
                GenerateShuffledQueue(currentIdx);
            }

            if (_shuffledIndices.Count == 0)
                return -1;

            // Recede pointer until reaching a valid, non-failed song (or queue start)
            int attempts = 0;
            while (attempts < _shuffledIndices.Count)
            {
                if (_shufflePointer > 0)
                {
                    _shufflePointer--;
                    int songIndex = _shuffledIndices[_shufflePointer];
                    if (songIndex >= 0 && songIndex < _listSongs.Count && !IsSongFailed(_listSongs[songIndex].songId))
                    {
                        return songIndex;
                    }
                }
                else if (Repeat == RepeatMode.RepeatAll)
                {
                    _shufflePointer = _shuffledIndices.Count - 1;
                    int songIndex = _shuffledIndices[_shufflePointer];
                    if (songIndex >= 0 && songIndex < _listSongs.Count && !IsSongFailed(_listSongs[songIndex].songId))
                    {
                        return songIndex;
                    }
                }
                else
                {
                    return -1;
                }
                attempts++;
            }
            return -1;
        }

        private bool HasSongs()
        {
            return _listSongs != null && _listSongs.Count > 0;
        }
        // Get playback time as strings (ElapsedTime, LengthTimeString)
        public (string ElapsedTime, string LengthTimeString) GetSongElapsedTimeAndLength()
        {
            var (result, current, length) = GetCurrentTimeAndLength();

            if (!result)
            {
                return ("0:00", "0:00");
            }

            int currentMin = Mathf.FloorToInt(current / 60f);
            int currentSec = Mathf.FloorToInt(current % 60f);
            int lengthMin = Mathf.FloorToInt(length / 60f);
            int lengthSec = Mathf.FloorToInt(length % 60f);

            string currentTimeString = $"{currentMin}:{currentSec:00}";
            string lengthTimeString = $"{lengthMin}:{lengthSec:00}";

            return (currentTimeString, lengthTimeString);
        }
        // Get song played progress [0.0-1.0]
        public float GetSongPlayedPercent()
        {
            var (result, current, length) = GetCurrentTimeAndLength();
            if (!result || length <= 0f) return 0f;
            return Mathf.Clamp01(current / length);
        }

        public void SeekSongToPercent(float percent)
        {
            Debug.Log($"[NetworkAudioManager] Seek requested: percent={percent}");
            RPC_SeekSongToPercent(percent);
        }

        // ======================== CLEANUP ========================
        public override void Despawned(Fusion.NetworkRunner runner, bool hasState)
        {
            Debug.Log($"[NetworkAudioManager] Despawned from NetworkRunner");
            base.Despawned(runner, hasState);
            
            // Reset local dictionaries
            _tracksBySongId.Clear();
            _listSongs.Clear();
            _dicSongIndexById.Clear();
            _shuffledIndices.Clear();
            _shufflePointer = -1;
        }
        [ContextMenu("ReplayAtCurrentIndex")]
        public void ReplayAtCurrentIndex()
        {
            RPC_PlayCurrentSong(CurrentSongId);
        }
        [ContextMenu("Pause")]
        public void Pause()
        {
            RPC_Pause();
        }

        [ContextMenu("Resume")]
        public void Resume()
        {
            RPC_Resume();
        }
    }
}
