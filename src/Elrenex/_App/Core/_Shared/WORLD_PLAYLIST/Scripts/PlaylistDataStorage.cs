using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Fusion;
using Newtonsoft.Json;
using UnityEngine;
using Elrenex._App.Core.Shared.USER_HOME.Scripts;
using Elrenex._App.Core.UI.RENLELOR.NetworkMusicPlayer.PlayMusicTimeSync;
using Elrenex.Core.API;
using Elrenex.Core.GameState;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Features.Client.Runner;

using Elrenex.Shared.Config.Network;
using Elrenex.Shared.Datas;
using VContainer;

namespace Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts
{
    /// <summary>
    /// Tracks one song download; Tcs completes with a string result for awaiting callers.
    /// </summary>
    public class DownloadRequest
    {
        public string PlaylistId;
        public string SongId;
        public string ResourceKey;
        public string SavePath;
        public float Progress;
        public TaskCompletionSource<string> Tcs;
        public DownloadStatus Status;
    }

    [System.Serializable]
    public class PlaybackSettingData
    {
        [JsonProperty("world_id")] public string world_id { get; set; }
        [JsonProperty("autoplay")] public bool autoplay { get; set; }
        [JsonProperty("loop")] public bool loop { get; set; }
        [JsonProperty("shuffle")] public bool shuffle { get; set; }
    }

    /// <summary>
    /// Holds the current world's public playlists and playback settings, creates a music player and
    /// downloader per world, and starts the first song once settings, world setup and a playable
    /// song are all present.
    /// </summary>
    public class PlaylistDataStorage : MonoBehaviour
    {
        [Inject] private ElrenexApi _elrenexApi;
        public ElrenexApi ElrenexApi => _elrenexApi;

        [Inject] private ElrenexNetworkConfig _elrenexNetworkConfig;

        [SerializeField] private List<WorldPlayListData> _worldPlayList = new();
        public List<WorldPlayListData> WorldPlayList => _worldPlayList;

        /// <summary>
        /// Playback settings (autoplay, loop, shuffle) from world API.
        /// </summary>
        private PlaybackSettingData _playbackSetting;
        public PlaybackSettingData PlaybackSetting => _playbackSetting;

        /// <summary>
        /// The trigger flag is reset by ClearOldData and the setup flag when a world join starts (or
        /// on returning home), so autoplay can fire again once per joined world.
        /// </summary>
        private bool _isAutoplayTriggered;
        private bool _isWorldSetupDone;

        public static Action<List<WorldPlayListData>> OnPlayListLoaded;
        public static Action<string, float> OnTimelineDataLoaded;
        public static Action<PlaybackSettingData> OnPlaybackSettingLoaded;

        public WorldPlayListDownloader Downloader;
        public WorldMusicPlayer MusicPlayer;
        public PlaylistTimelineStorage PlaylistTimelineStorage;

        public void SetPlaybackSetting(PlaybackSettingData setting)
        {
            _playbackSetting = setting;
            OnPlaybackSettingLoaded?.Invoke(setting);
            // Settings may arrive before or after world setup and the playlist; checking from each
            // place lets autoplay fire whichever comes last.
            CheckAndTriggerAutoplay();
        }

        public string SavePath => Path.Combine(Application.persistentDataPath, "Downloads", "PlayLists");

        private void Awake()
        {
            PlaylistTimelineStorage = GetComponent<PlaylistTimelineStorage>();
        }

        private void OnEnable()
        {
            JoinWorldRequester.OnSendJoinWorldSuccess += LoadDataPlayListByWorld;
            UserHomeLoader.OnJoinUserHome += OnJoinUserHomeHandler;
            ProcessingManagerForComponent.OnAllComponentSetupDone += OnWorldSetupDone;
        }

        private void OnDisable()
        {
            JoinWorldRequester.OnSendJoinWorldSuccess -= LoadDataPlayListByWorld;
            UserHomeLoader.OnJoinUserHome -= OnJoinUserHomeHandler;
            ProcessingManagerForComponent.OnAllComponentSetupDone -= OnWorldSetupDone;
        }

        /// <summary>
        /// Khi join lại UserHome → xóa list cũ + playback, chỉ clear old data.
        /// </summary>
        private void OnJoinUserHomeHandler()
        {
            // Returning home drops the list and settings too, unlike InitMusicPlayerAndDownloader
            // which keeps the freshly loaded list.
            ClearOldData(true);
        }

        private void OnWorldSetupDone()
        {
            _isWorldSetupDone = true;
            Debug.Log("[PlaylistDataStorage] World setup done — checking autoplay.");
            CheckAndTriggerAutoplay();
        }
        
        public async Task<List<WorldPlayListData>> GetPublicPlayListDataByWorld(string worldId)
        {
            _worldPlayList.Clear();
            _playbackSetting = null;

            var request = _elrenexApi.WorldPlayListRequest;
            request.SetXUnityToken(_elrenexNetworkConfig.ApiHelperConfig.Default_X_unity_token);
            // Public world playlists are fetched with the default unity token from network config,
            // not a per-user token.
            var response = await request.GetAsync($"/vr/public/world/{worldId}/playlists");

            ApiResponse<List<WorldPlayListData>> releaseResponse = JsonConvert.DeserializeObject<ApiResponse<List<WorldPlayListData>>>(response);
            // Replaces the list object, so callers holding the earlier list keep the old, cleared
            // instance.
            _worldPlayList = releaseResponse?.Data ?? new List<WorldPlayListData>();
            OnPlayListLoaded?.Invoke(_worldPlayList);
            return _worldPlayList;
        }
        

        private async void LoadDataPlayListByWorld(string worldId)
        {
            _isWorldSetupDone = false;
            await GetPublicPlayListDataByWorld(worldId);
            // Must follow the fetch: the new player is given _worldPlayList, which the fetch
            // replaces.
            InitMusicPlayerAndDownloader();
            StartDownloadingPlaylist();
            CheckAndTriggerAutoplay();
        }

        private void InitMusicPlayerAndDownloader()
        {
            // Clear old data before re-initializing
            ClearOldData(isClearList: false);

            GameObject musicPlayerGo = new GameObject("WorldMusicPlayer");
            GameObject downloaderGo = new GameObject("Downloader");

            musicPlayerGo.transform.SetParent(transform);
            downloaderGo.transform.SetParent(transform);

            Downloader = downloaderGo.AddComponent<WorldPlayListDownloader>();
            MusicPlayer = musicPlayerGo.AddComponent<WorldMusicPlayer>();

            MusicPlayer.SetPlayListData(_worldPlayList);
            Downloader.elrenexApi = ElrenexApi;
            MusicPlayer.WorldPlayListDownloader = Downloader;
        }

        public void ClearOldData(bool isClearList = true)
        {
            _isAutoplayTriggered = false;
            if (isClearList)
            {
                _isWorldSetupDone = false;
                _worldPlayList.Clear();
                _playbackSetting = null;
            }

            if (Downloader != null)
            {
                Destroy(Downloader.gameObject);
                Downloader = null;
            }

            if (MusicPlayer != null)
            {
                Destroy(MusicPlayer.gameObject);
                MusicPlayer = null;
            }
        }

        private void StartDownloadingPlaylist()
        {
            if (_worldPlayList == null || _worldPlayList.Count == 0)
            {
                return;
            }

            if (Downloader != null)
                Downloader.ProcessDownloadPlayList(_worldPlayList);

            if (PlaylistTimelineStorage != null)
                PlaylistTimelineStorage.ProcessDownloadPlayList(_worldPlayList);
        }

        /// <summary>
        /// Autoplay needs, in order: autoplay enabled, not yet triggered, world setup done, a
        /// non-empty list and at least one song with an id.
        /// </summary>
        public void CheckAndTriggerAutoplay()
        {
            if (_playbackSetting == null || !_playbackSetting.autoplay)
                return;

            // Check if already autoplay got triggered
            if (_isAutoplayTriggered)
                return;

            // world setup done
            if (!_isWorldSetupDone)
            {
                return;
            }

            if (_worldPlayList == null || _worldPlayList.Count == 0)
            {
                return;
            }

            // Find first song across all playlists
            SongData firstSong = null;

            // Takes the first song with an id from the first playlist that has one, in list order.
            foreach (WorldPlayListData playlist in _worldPlayList)
            {
                if (playlist?.songs != null && playlist.songs.Count > 0)
                {
                    firstSong = playlist.songs.Find(s => s != null && !string.IsNullOrEmpty(s.id));
                    if (firstSong != null)
                        break;
                }
            }

            if (firstSong == null || string.IsNullOrEmpty(firstSong.id))
            {
                return;
            }

            NetworkAudioManager netAudio = FindObjectOfType<NetworkAudioManager>();
            // ── NETWORK MODE ──
            if (netAudio != null && netAudio.Object != null && netAudio.Object.IsValid)
            {
                // If already playing or has song, skip
                if (netAudio.IsPlaying || !string.IsNullOrEmpty(netAudio.CurrentSongId.ToString()))
                {
                    _isAutoplayTriggered = true;
                    return;
                }

                Debug.Log($"[PlaylistDataStorage] Autoplay ▶ Network play first song: {firstSong.id}");
                _isAutoplayTriggered = true;
                netAudio.EnsurePlaylistInitialized(_worldPlayList);
                netAudio.PlaySong(firstSong.id);
                return;
            }

            // ── LOCAL MODE ──
            if (MusicPlayer != null)
            {
                if (!string.IsNullOrEmpty(MusicPlayer.CurrentSongId))
                {
                    _isAutoplayTriggered = true;
                    return;
                }

                Debug.Log($"[PlaylistDataStorage] Autoplay ▶ Local play first song: {firstSong.id}");
                _isAutoplayTriggered = true;
                MusicPlayer.PlaySong(firstSong.id);
            }
        }

        /// <summary>
        /// Thêm 1 bài hát realtime về host user (vd: receive realtime KaraokeSong event).
        /// - Nếu đã tồn tại playlist theo playlistId, ưu tiên append vào playlist đó (nếu truyền vào).
        /// - Nếu không truyền playlistId: mặc định vào playlist đầu tiên (Gift_Song).
        /// - Trả về playlistId của playlist chứa bài vừa add (hữu ích để caller tự persist khi mất network).
        /// </summary>
        public string AddNewSong(SongData song, string playlistId = null)
        {
            if (song == null || string.IsNullOrEmpty(song.id))
            {
                Debug.LogWarning("[PlaylistDataStorage] AddNewSong: song is null or has no id. Skip.");
                return null;
            }

            Debug.Log($"[PlaylistDataStorage] AddNewSong ▶ id={song.id}, name='{song.name}', resourceKey={song.resource_key}, "
                + $"requestedPlaylistId={(string.IsNullOrEmpty(playlistId) ? "<null>" : playlistId)}, "
                + $"existingPlaylists={(_worldPlayList != null ? _worldPlayList.Count : 0)}");

            WorldPlayListData targetPlaylist = null;

            if (!string.IsNullOrEmpty(playlistId))
            {
                // An unmatched id falls through to creating a new playlist with that id, instead
                // of using the first playlist.
                targetPlaylist = _worldPlayList?.Find(p => p != null && p.playlist_id == playlistId);

                if (targetPlaylist == null)
                {
                    Debug.LogWarning($"[PlaylistDataStorage] AddNewSong: requested playlistId={playlistId} not found, will create a new playlist.");
                }
                else
                {
                    Debug.Log($"[PlaylistDataStorage] AddNewSong: matched requested playlist '{targetPlaylist.name}' ({targetPlaylist.playlist_id}).");
                }
            }
            else if (_worldPlayList != null && _worldPlayList.Count > 0)
            {
                targetPlaylist = _worldPlayList[0]; // default: Gift_Song / first list
                Debug.Log($"[PlaylistDataStorage] AddNewSong: defaulting to first playlist '{targetPlaylist.name}' ({targetPlaylist.playlist_id}).");
            }

            if (targetPlaylist == null)
            {
                // Avoid polluting Gift_Song playlist when a specific playlist was requested;
                // create a new "live" playlist so the song still gets timeline + audio pipeline.
                if (_worldPlayList == null) _worldPlayList = new List<WorldPlayListData>();

                targetPlaylist = new WorldPlayListData
                {
                    playlist_id = string.IsNullOrEmpty(playlistId) ? song.id : playlistId,
                    name = "Live",
                    songs = new List<SongData>()
                };
                _worldPlayList.Add(targetPlaylist);
                Debug.Log($"[PlaylistDataStorage] AddNewSong: created new playlist '{targetPlaylist.name}' ({targetPlaylist.playlist_id}).");
            }

            if (targetPlaylist.songs == null) targetPlaylist.songs = new List<SongData>();
            // Duplicate ids are skipped but still return the playlist id, so callers cannot tell a
            // skip from an add by the return value.
            if (targetPlaylist.songs.Exists(s => s != null && s.id == song.id))
            {
                Debug.Log($"[PlaylistDataStorage] AddNewSong: song {song.id} already in playlist {targetPlaylist.playlist_id} " +
                    $"(songs={targetPlaylist.songs.Count}). Skip (dedup).");
                return targetPlaylist.playlist_id;
            }

            targetPlaylist.songs.Add(song);

            Debug.Log($"[PlaylistDataStorage] AddNewSong: appended song {song.id} to playlist {targetPlaylist.playlist_id}. " +
                $"playlist songs now={targetPlaylist.songs.Count}, duration={song.Duration:0.00}s.");

            // Kick off downloads ngay cho bài mới
            if (Downloader != null)
            {
                Debug.Log($"[PlaylistDataStorage] AddNewSong: kick audio download for {song.id}.");
                Downloader.SelectSong(song.id);
            }
            else
            {
                Debug.LogWarning($"[PlaylistDataStorage] AddNewSong: Downloader is null, audio for {song.id} will NOT pre-download.");
            }

            if (PlaylistTimelineStorage != null)
            {
                Debug.Log($"[PlaylistDataStorage] AddNewSong: kick timeline download for {song.id}.");
                // Timeline download is keyed by playlist id as well as song id, so it uses the
                // playlist the song ended up in.
                PlaylistTimelineStorage.SelectSong(targetPlaylist.playlist_id, song.id);
            }
            else
            {
                Debug.LogWarning($"[PlaylistDataStorage] AddNewSong: PlaylistTimelineStorage is null, timeline for {song.id} will NOT pre-download.");
            }

            Debug.Log($"[PlaylistDataStorage] AddNewSong ✔ done. Invoking OnPlayListLoaded (playlists={_worldPlayList.Count}).");
            // Raised with the whole list after each added song, so listeners should expect
            // repeated calls with a growing list.
            OnPlayListLoaded?.Invoke(_worldPlayList);

            return targetPlaylist.playlist_id;
        }
    }
}
