/*
 * Connects this client to a networked Fusion session and relays the session's events to the rest
 * of the app through static events. Join requests come from matchmaking notifications, editor
 * context menus, the home-world lookup and reconnects. Only StartClient actually starts a runner,
 * and ListenMatchFound calls it when a notification reports success. StartClientAsync runs one
 * start at a time behind a semaphore: it shuts down any previous runner, creates a new one from
 * the prefab, registers this object for its callbacks and starts it in Client mode, with a region
 * taken from the session name. _runner and _activeSessionName hold the current runner and session,
 * and together they let a duplicate start be ignored. Logout clears the API session, caches,
 * runner, socket and scenes, then saves the local settings.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using _App.Features.CLIENT.SETUP_CLIENT.Scripts;
using Cysharp.Threading.Tasks;
using Fusion;
using Fusion.Photon.Realtime;
using Fusion.Sockets;
using Photon.Voice.Unity;
using Photon.Voice.Unity.UtilityScripts;
using Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts;
using Elrenex._App.Core.ElrenexApiSdk.UserApiSdk;
using Elrenex._App.Shared.Datas.Notification;
using Elrenex.Core.GameState;
using Elrenex.Core.Log;
using Elrenex.Core.Networking.GraphQL;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Core.SceneLoader;
using Elrenex.Core.Settings;
using Elrenex.Features.Client.Notifications;
using Elrenex.Features.Client.XR.Input;
using Elrenex.Features.Server.Cmd;
using Elrenex.Features.Sync.Event;
using Elrenex.Shared.Config.Network;
using Elrenex.Shared.DataStorage;
using Elrenex.Shared.Utils;
using Elrenex.Shared.VContainer;
using Elrenex.Shared.WebSocket;
using Elrenex.Shared.WebSocket.Notifications;
using TORREBEX.UI.Management;
using RENLELOR.Features.Loading;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using VContainer;

namespace Elrenex.Features.Client.Runner
{
    /// <summary>
    /// Each runner this class creates registers it through AddCallbacks, so Fusion's connection,
    /// input, scene and shutdown callbacks for the current runner arrive here.
    /// </summary>
    public class ClientRunner : MonoBehaviour, INetworkRunnerCallbacks, IPublicFacingInterface
    {
        [SerializeField] private bool _isSwitchServer;
        /// <summary>
        /// A new copy of this prefab is created for every start, as a child of this object. It must
        /// carry the MicAmplifier, Recorder and NetworkEvents components, which are read right
        /// after it is created.
        /// </summary>
        [SerializeField] private NetworkRunner _runnerPrefab;

        /// <summary>
        /// The two-argument StartCustomSeason overwrites this value before it starts a client.
        /// </summary>
        [Header("LINK_LAYOUT_MODEL")] public string LinkProjectFile = "https://res.worlds.example/worlds/world_10.zip";
        
        [Header("LINK_LAYOUT_STAGELIGHT")] public string LinkLayoutStageLight = "https://files.worlds.example/test-stage-light-layout/1/stage-light-layout-v0.json";

        /// <summary>
        /// The count of 1 lets only one StartClientAsync run its check, shutdown and start steps at
        /// a time. Later callers wait their turn instead of being dropped.
        /// </summary>
        private readonly SemaphoreSlim _startClientLock = new SemaphoreSlim(1, 1);

        [Inject] [SerializeField] private WebSocketManager _webSocketManager;
        [Inject] [SerializeField] private ElrenexNetworkConfig _elrenexNetworkConfig;

        [Inject] private ClientDataStorage _clientDataStorage;
        [Inject] private ElrenexApi _elrenexApi;

        [Inject] [SerializeField] private WebSocketManager _wsManager;
        [Inject] [SerializeField] private NotificationScheduler _notificationScheduler;
        /// <summary>
        /// Serialized, so the current reconnect count shows in the inspector while BackToUserHome
        /// updates it.
        /// </summary>
        [SerializeField] private int _reconnectCounter = 0;
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        [Inject] private ScreenManager _screenManager;
        [Inject] private GlobalSettingsManager _globalSettingsManager;
        [Inject] private global::Elrenex.Service.Worlds.WorldServiceClient _worldServiceClient;
        [Inject] private global::Elrenex.Service.Interaction.InteractionServiceClient _interactionServiceClient;
        [Inject] private global::Elrenex.Service.Profile.ProfileServiceClient _profileServiceClient;
        [Inject] private global::Elrenex.Service.Profile.FriendServiceClient _friendServiceClient;
        [Inject] private ReticleManager _reticleManager;
        [Inject] private PlaylistDataStorage _playlistDataStorage;
        /// <summary>
        /// Holds the runner started most recently. StartClientInternal replaces it, and a failed
        /// start clears it. IsGameConnnected and Disconnect check it for null, but EnableInput and
        /// GetCurrentSessionName read it directly, so those two need a started runner.
        /// </summary>
        public NetworkRunner _runner;

        /// <summary>
        /// A multicast delegate. SetPlayerInputCallBack adds handlers, nothing here removes them,
        /// and OnInput runs every handler on each input poll.
        /// </summary>
        private event Action<NetworkInput> _onPlayerInput;
        
        /// <summary>
        /// These two are taken from the newest runner's GameObject, so they stay null until the
        /// first start and change with every later start.
        /// </summary>
        public MicAmplifier MicAmplifier;
        public Recorder Recorder;

        /// <summary>
        /// Added once in Awake and passed to every StartGameArgs, so all runners share this one
        /// scene manager component.
        /// </summary>
        private NetworkSceneManagerDefault _networkSceneManagerDefault;

        [SerializeField] private string _worldThumbNail;

        /// <summary>
        /// Set once a JoinCustomWorld call finishes its request. Later calls then clear the in-game
        /// event data before sending a new request.
        /// </summary>
        private bool _hasJoinedBefore;

        /// <summary>
        /// Set only after StartGame succeeds and cleared before an old runner shuts down.
        /// StartClientAsync compares it with the requested session to spot a duplicate start.
        /// </summary>
        private string _activeSessionName;

        public static event Action OnConnected;
        /// <summary>
        /// Raised from several places: a failed match notification, an exception during a start, a
        /// shutdown with a reason other than Ok, a disconnect and a failed connect.
        /// </summary>
        public static event Action OnConnectedFailed;
        public static event Action<string> OnSceneLoaded;
        /// <summary>
        /// Raised with false after an old runner shuts down during a server switch, and with true
        /// after a new runner starts.
        /// </summary>
        public static event Action<bool> OnServerChanged;

        /// <summary>
        /// These are static, so subscribers from anywhere receive reliable data for the current
        /// runner. The handlers below wait for a subscriber before they raise them.
        /// </summary>
        public static event Action<PlayerRef, ReliableKey, ArraySegment<byte>> OnReliableDataReceiveDone;
        public static event Action<PlayerRef, ReliableKey, float> OnReliableDataReceiving;

        /// <summary>
        /// Turning vSync off means the frame rate no longer waits on the display refresh. The scene
        /// manager is added here so it exists before any start can use it.
        /// </summary>
        private void Awake()
        {
            QualitySettings.vSyncCount = 0;
            _networkSceneManagerDefault = gameObject.AddComponent<NetworkSceneManagerDefault>();
        }

        /// <summary>
        /// OnSceneLoaded is static, so the matching removal in OnDisable stops a disabled object
        /// from reacting to scene loads.
        /// </summary>
        private void OnEnable()
        {
            _notificationScheduler.OnNewMatchMakingNotificationReceived += ListenMatchFound;
            OnSceneLoaded += ClientRunnerOnOnSceneLoaded;
        }

        private void OnDisable()
        {
            _notificationScheduler.OnNewMatchMakingNotificationReceived -= ListenMatchFound;
            OnSceneLoaded -= ClientRunnerOnOnSceneLoaded;
        }


        /// <summary>
        /// A successful notification passes its session and world id on to start the client, which
        /// also stores the world id. A failed one raises OnConnectedFailed and logs the error code
        /// and message without starting anything.
        /// </summary>
        private void ListenMatchFound(NotificationSocketData<MatchFoundData> matchFoundNotification)
        {
            LogHelper.LogWarning("[JOIN_WORLD] Received message from WebSocket: " + matchFoundNotification.data.session);
            var data = matchFoundNotification.data;
            LogHelper.LogWarning("Joining world with [world_id] " + data.session + " with msg \n " + data.message);

            if (data.success)
            {
                OnJoinVrWorldSuccess(data.session, data.worldId);
            }
            else
            {
                OnConnectedFailed?.Invoke();
                LogHelper.LogError($"[JOIN_WORLD] Join session {data.worldId} failed code {data.errorCode} Reason {data.errorMessage}");
            }
        }

        /// <summary>
        /// Editor-only shortcut: it sets the world package link and starts a client for a fixed
        /// session name as a server switch.
        /// </summary>
        [ContextMenu(nameof(SwitchToWorldA))]
        public void SwitchToWorldA()
        {
            StartCustomSeason("WorldA", "https://world-test.example/world_tao.zip");
        }

        [ContextMenu(nameof(SwitchToWorldC))]
        public void SwitchToWorldC()
        {
            StartCustomSeason("WorldC",
                "https://world-test.example/world_space.zip");
        }

        /// <summary>
        /// Uses the configured worldId as the session name and the current LinkProjectFile.
        /// </summary>
        [ContextMenu(nameof(StartCustomSeason))]
        public void StartCustomSeason()
        {
            StartClient(_elrenexNetworkConfig.FusionConfigInfo.worldId, true);
            // Each call adds another handler beside the one OnEnable keeps, and these are never
            // removed, so repeated switches hide the login screen once per earlier subscription.
            OnSceneLoaded += ClientRunnerOnOnSceneLoaded;
        }

        /// <summary>
        /// StartClient is async void, so this method returns and subscribes before the join
        /// finishes. The new link is stored before the start, so anything reading it during the
        /// join sees the new value.
        /// </summary>
        public void StartCustomSeason(string worldId, string linkProjectFile)
        {
            LinkProjectFile = linkProjectFile;
            StartClient(worldId, true);
            OnSceneLoaded += ClientRunnerOnOnSceneLoaded;
        }

        /// <summary>
        /// Fire-and-forget. StartClientInternal does not await it, so the steps after it may run
        /// while the loading scene is still opening. The progress screen is shown only after the
        /// loading scene's task completes.
        /// </summary>
        async void ShowLoadingOnChangeServer()
        {
            SceneTransitionFlowLogger.Log(
                "ClientRunner",
                "ShowLoadingOnChangeServerStart",
                $"activeScene={SceneManager.GetActiveScene().name}",
                this);
            await ClientSceneLoader.OpenLoadingScene();
            var loadingScreen = await _screenManager.Show<LoadingWorldProgressScreen>();
            SceneTransitionFlowLogger.Log(
                "LoadingUI",
                "LoadingWorldProgressScreenShown",
                $"screen={(loadingScreen != null ? loadingScreen.name : "<null>")} activeScene={SceneManager.GetActiveScene().name}",
                this);
        }

        /// <summary>
        /// Only the exact scene name "6_IN_GAME" hides the login screen. Any other loaded scene is
        /// ignored.
        /// </summary>
        private async void ClientRunnerOnOnSceneLoaded(string sceneName)
        {
            if (sceneName == "6_IN_GAME")
            {
                await _screenManager.Hide<RENLELOR.Features.Login.LoginScreen>();
            }
        }

        /// <summary>
        /// The bool result is discarded. A failed start shows up only through OnConnectedFailed, or
        /// through the false result when the async version is called directly.
        /// </summary>
        public async void StartClient(string sessionName, bool isServerSwitching)
        {
            await StartClientAsync(sessionName, isServerSwitching);
        }

        /// <summary>
        /// Returns true when the runner started or the same session is already connected, and false
        /// when StartGame reported failure or an exception was caught.
        /// </summary>
        public async Task<bool> StartClientAsync(string sessionName, bool isServerSwitching)
        {
            SceneTransitionFlowLogger.Log(
                "ClientRunner",
                "StartClientRequested",
                $"session={sessionName ?? "<null>"} isServerSwitching={isServerSwitching}",
                this);
            LogHelper.Log($"Room name: {sessionName} - Lobby name: {_elrenexNetworkConfig.FusionConfigInfo.LobbyName}");
            // A null or empty session falls back to the last recorded world id. This happens
            // before the lock, so it reads the value as it stands at call time.
            if (string.IsNullOrEmpty(sessionName))
            {
                sessionName = _userApi.CurrentWorldID;
            }

            // Waiting here, rather than returning early, makes overlapping calls run one after
            // another. Each one then sees the runner and session the previous call left behind.
            await _startClientLock.WaitAsync();
            try
            {
                // The comparison is ordinal and case-sensitive, so "World_A" and "world_a" count
                // as different sessions. A matching name on a runner that is no longer connected
                // still restarts.
                if (_runner != null &&
                    _runner.IsConnectedToServer &&
                    string.Equals(_activeSessionName, sessionName, StringComparison.Ordinal))
                {
                    SceneTransitionFlowLogger.Log(
                        "ClientRunner",
                        "StartClientDuplicateIgnored",
                        $"session={sessionName}",
                        this);
                    LogHelper.LogWarning($"Ignore duplicate StartClient for active session [{sessionName}].");
                    return true;
                }

                // The resolved world id is only written to the trace log here.
                var worldId = GlobalHelper.GetWorldId(sessionName);
                SceneTransitionFlowLogger.Log(
                    "ClientRunner",
                    "StartClientResolvedWorld",
                    $"session={sessionName ?? "<null>"} worldId={worldId ?? "<null>"}",
                    this);
                _worldThumbNail = string.Empty;

                // A false result from a failed StartGame is returned without calling
                // OnJoinWorldFalse. Only thrown exceptions reach the catch blocks below.
                return await OnJoinWorldSuccess(sessionName, isServerSwitching);
            }
            catch (GraphQLException graphqlEx)
            {
                OnJoinWorldFalse();
                LogHelper.LogError(graphqlEx);
                return false;
            }
            catch (Exception ex)
            {
                OnJoinWorldFalse();
                LogHelper.LogError(ex);
                return false;
            }
            finally
            {
                _startClientLock.Release();
            }
        }

        private void OnJoinWorldFalse()
        {
            LogHelper.LogError($"==> OnJoinWorldFalse");
            OnConnectedFailed?.Invoke();
        }

        /// <summary>
        /// Reads the region from the session name. For "world_eu_42" the parts are
        /// ["world","eu","42"], so the region is "eu" and it becomes the fixed region. "world_42"
        /// has only two parts, so the region stays empty and no fixed region is set.
        /// </summary>
        private Task<bool> OnJoinWorldSuccess(string sessionName, bool isServerSwitching)
        {
            var sessionNameParts = sessionName.Split("_");
            string regionName = string.Empty;

            if (sessionNameParts.Length > 2)
            {
                regionName = sessionNameParts[1];
            }

            // Scene is null, so this client does not ask for a scene itself. The shared scene
            // manager handles any scene the session loads.
            var args = new StartGameArgs()
            {
                GameMode = GameMode.Client,
                SceneManager = _networkSceneManagerDefault,
                Scene = null,
                SessionName = sessionName,
                CustomLobbyName = _elrenexNetworkConfig.FusionConfigInfo.LobbyName,
                DisableNATPunchthrough = true,
                CustomPhotonAppSettings = BuildCustomAppSetting(regionName),
            };

            // Passed to StartClientInternal and run only after a successful start, so
            // CurrentWorldID holds the last session that actually started.
            void RecordCurrentWorld()
            {
                _userApi.CurrentWorldID = sessionName;
            }

            return StartClientInternal(args, isServerSwitching, RecordCurrentWorld);
        }

        /// <summary>
        /// Works on a copy so the global Photon settings stay the same. The region is lowercased,
        /// so "EU" becomes "eu". An empty region leaves whatever FixedRegion the copy already had.
        /// </summary>
        FusionAppSettings BuildCustomAppSetting(string region)
        {
            var config = PhotonAppSettings.Global.AppSettings.GetCopy();
            config.UseNameServer = true;

            if (!string.IsNullOrEmpty(region))
            {
                config.FixedRegion = region.ToLower();
                Debug.LogWarning("Using FixedRegion: " + region);
            }

            return config;
        }

        /// <summary>
        /// Order: stop music, shut down and release the old runner, create and wire the new runner,
        /// start it, then update the state and raise events on success. On failure or an exception
        /// the new runner is cleaned up.
        /// </summary>
        private async Task<bool> StartClientInternal(StartGameArgs startGameArgs, bool isSwitchServer = false, Action onStartOk = null)
        {
            SceneTransitionFlowLogger.Log(
                "Fusion",
                "StartGameFlowStart",
                $"session={startGameArgs.SessionName ?? "<null>"} isSwitchServer={isSwitchServer}",
                this);
            if (_playlistDataStorage != null && _playlistDataStorage.MusicPlayer != null)
            {
                _playlistDataStorage.MusicPlayer.StopCurrentPlayback();
                SceneTransitionFlowLogger.Log(
                    "Music",
                    "StopCurrentPlaybackBeforeSceneSwitch",
                    $"session={startGameArgs.SessionName ?? "<null>"}",
                    this);
            }

            // The old runner is kept in a local because _runner can change during the awaited
            // shutdown. _runner is cleared only if it still points to the runner that was shut
            // down.
            var previousRunner = _runner;
            if (previousRunner != null)
            {
                SceneTransitionFlowLogger.Log(
                    "Fusion",
                    "DisconnectOldRunnerStart",
                    $"session={startGameArgs.SessionName ?? "<null>"}",
                    this);
                _activeSessionName = null;
                // Shutting down with reason Ok means OnShutdown does not raise OnConnectedFailed
                // for this planned replacement.
                await previousRunner.Shutdown(true, ShutdownReason.Ok, true);
                if (_runner == previousRunner)
                {
                    _runner = null;
                }
                SceneTransitionFlowLogger.Log(
                    "Fusion",
                    "DisconnectOldRunnerDone",
                    $"session={startGameArgs.SessionName ?? "<null>"}",
                    this);
                SceneTransitionFlowLogger.Log(
                    "Fusion",
                    "OnServerChangedInvokeFalse",
                    $"session={startGameArgs.SessionName ?? "<null>"}",
                    this);
                // A plain start that replaces a runner shuts it down without raising
                // OnServerChanged(false). Only a server switch raises it.
                if (isSwitchServer)
                {
                    OnServerChanged?.Invoke(false);
                }

                LogHelper.LogWarning("Shutdown client !");
            }

            // _runner points to the new runner before StartGame, so a failure must go through
            // CleanupFailedRunnerAsync to release it.
            var newRunner = Instantiate(_runnerPrefab, transform);
            _runner = newRunner;
            MicAmplifier = newRunner.GetComponent<MicAmplifier>();
            Recorder = newRunner.GetComponent<Recorder>();
            NetworkEvents networkEvents = newRunner.gameObject.GetComponent<NetworkEvents>();
            // Callbacks are registered before StartGame so that connection and scene events fired
            // during the start reach this class and NetworkEvents.
            newRunner.AddCallbacks(networkEvents);
            newRunner.AddCallbacks(this);
            LocalInputBase.Instance?.Setup(newRunner);
            // Hands the new runner's MicAmplifier to the sound settings, since each start brings a
            // fresh component.
            _globalSettingsManager.GetSoundSettings().MicAmplifier(MicAmplifier);

            SceneTransitionFlowLogger.Log(
                "Fusion",
                "StartGameAsyncStart",
                $"session={startGameArgs.SessionName ?? "<null>"} scene={Convert.ToString(startGameArgs.Scene) ?? "<null>"}",
                this);
            // If StartGame throws, the half-started runner is cleaned up and the exception is
            // rethrown, so StartClientAsync's catch reports it.
            StartGameResult result;
            try
            {
                result = await newRunner.StartGame(startGameArgs);
            }
            catch
            {
                await CleanupFailedRunnerAsync(newRunner);
                throw;
            }

            SceneTransitionFlowLogger.Log(
                "Fusion",
                "StartGameAsyncResult",
                $"session={startGameArgs.SessionName ?? "<null>"} ok={result.Ok} shutdownReason={result.ShutdownReason} message={result.ErrorMessage}",
                this);
            
            // On success the in-home flag is cleared and the session name recorded first. Then the
            // loading UI starts, the world is recorded, and listeners learn the server changed.
            if (result.Ok)
            {
                LogHelper.LogWarning("Client start OK !!!");
                _clientDataStorage.IsInUserHome = false;
                _activeSessionName = startGameArgs.SessionName;
                ShowLoadingOnChangeServer();
                onStartOk?.Invoke();

                SceneTransitionFlowLogger.Log(
                    "Fusion",
                    "OnServerChangedInvokeTrue",
                    $"session={startGameArgs.SessionName ?? "<null>"}",
                    this);
                OnServerChanged?.Invoke(true);

                return true;
            }

            // A failed result is not an exception, so the caller only sees false. The runner is
            // still shut down and _runner released.
            LogHelper.Log($"Reason {result.ShutdownReason} /n Message {result.ErrorMessage}");
            await CleanupFailedRunnerAsync(newRunner);
            return false;
        }

        /// <summary>
        /// _runner is cleared first so the next start will not treat this failed runner as the
        /// previous one. If Shutdown throws, the runner's GameObject is destroyed directly instead.
        /// </summary>
        private async Task CleanupFailedRunnerAsync(NetworkRunner runner)
        {
            if (_runner == runner)
            {
                _runner = null;
            }

            if (runner == null)
            {
                return;
            }

            try
            {
                await runner.Shutdown(true, ShutdownReason.Ok, true);
            }
            catch (Exception exception)
            {
                LogHelper.LogError($"Failed to shutdown unsuccessful client runner: {exception.Message}");
                if (runner != null)
                {
                    Destroy(runner.gameObject);
                }
            }
        }

        /// <summary>
        /// Picks the session and region, then asks the master server to join. Order of choice: the
        /// -session argument, replaced by the configured worldId when custom config is on, then the
        /// user's home world when still empty. Direct mode starts the client at once, and
        /// select-server mode stops after the region lookup.
        /// </summary>
        async void JoinWorldSession()
        {
            try
            {
                var sessionName = GetSession();
                if (!string.IsNullOrEmpty(_elrenexNetworkConfig.FusionConfigInfo.worldId) && _elrenexNetworkConfig.FusionConfigInfo.isCustomConfig)
                {
                    sessionName = _elrenexNetworkConfig.FusionConfigInfo.worldId;
                }

                if (_elrenexNetworkConfig.FusionConfigInfo.isDirectFromMyServer && !string.IsNullOrEmpty(sessionName))
                {
                    LogHelper.LogWarning($"[JoinWorldSession] Join session DirectFromMyServer = " + sessionName);
                    OnJoinVrWorldSuccess(sessionName);
                    return;
                }

                // The region comes from the country lookup unless a session name is known; then
                // the -region argument replaces it.
                string regionName = await GetRegion();

                if (_elrenexNetworkConfig.FusionConfigInfo.isSelectServer)
                {
                    return;
                }


                if (!string.IsNullOrEmpty(sessionName))
                {
                    LogHelper.LogWarning($"[JoinWorldSession] Join session with custom SESSION = " + sessionName);
                    // The looked-up region is dropped in this branch. With no -region argument
                    // this becomes "Europe".
                    regionName = GetRegionByCmd();
                }
                else
                {
                    var homeWorld = await _elrenexApi.User.GetUserHomeWorld();
                    sessionName = homeWorld.id;
                    LogHelper.LogWarning($"[JoinWorldSession] Join session with SAAS SESSION = " + sessionName);
                }

                // "Unknown" is treated like no region, so the master server gets an empty string.
                // For example, no -session argument and a lookup that returns "Unknown" send the
                // home world id with region "".
                if (regionName.Equals("Unknown") || string.IsNullOrEmpty(regionName))
                {
                    regionName = string.Empty;
                }

                JoinCustomWorld(regionName, sessionName);
            }
            catch (Exception exception)
            {
                // Failures here are only logged. Unlike a failed start, they do not raise
                // OnConnectedFailed.
                LogHelper.LogError(exception);
                OnJoinUserHomeWorldFalse();
            }
        }

        private void OnJoinUserHomeWorldFalse()
        {
            LogHelper.LogError("Join World Failed !!!");
        }

        /// <summary>
        /// StartClient is async void, so the world id is stored right after the start begins,
        /// whatever the start's outcome. An empty worldId keeps the stored value.
        /// </summary>
        public void OnJoinVrWorldSuccess(string vrWorldSession, string worldId = "")
        {
            StartClient(vrWorldSession, true);

            //Save worldID to Storage
            if (!string.IsNullOrEmpty(worldId))
            {
                _clientDataStorage.CurrentWorldId = worldId;
            }
        }

        [ContextMenu("JoinUserHome")]
        public void ChangeRoomToUserHome()
        {
        }

        /// <summary>
        /// Returns empty scene info when the active scene is not in the build settings. Otherwise
        /// it returns a single-mode entry for build index 2, whichever scene is active.
        /// </summary>
        protected virtual NetworkSceneInfo CurrentSceneInfo()
        {
            var scene = SceneManager.GetActiveScene();
            SceneRef sceneRef = default;
            if (scene.buildIndex < 0 || scene.buildIndex >= SceneManager.sceneCountInBuildSettings)
            {
                LogHelper.LogError("Current scene is not part of the build settings");
            }
            else
            {
                sceneRef = SceneRef.FromIndex(2);
            }

            var sceneInfo = new NetworkSceneInfo();
            if (sceneRef.IsValid)
            {
                sceneInfo.AddSceneRef(sceneRef, LoadSceneMode.Single, LocalPhysicsMode.None);
            }

            return sceneInfo;
        }

        #region INPUT

        /// <summary>
        /// Handlers build up. Adding the same handler twice makes it run twice per poll.
        /// </summary>
        public void SetPlayerInputCallBack(Action<NetworkInput> onPlayerInput)
        {
            _onPlayerInput += onPlayerInput;
        }

        /// <summary>
        /// Fusion polls this for the local player's input each tick, and the handlers fill the
        /// given NetworkInput.
        /// </summary>
        public void OnInput(NetworkRunner runner, NetworkInput input)
        {
            _onPlayerInput?.Invoke(input);
        }

        public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input)
        {
        }

        /// <summary>
        /// UniTask.WaitUntil checks once per frame until someone subscribes, so data that arrives
        /// before a listener attaches is held rather than dropped. Each waiting call resumes on its
        /// own.
        /// </summary>
        public async void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ReliableKey key, ArraySegment<byte> data)
        {
            await UniTask.WaitUntil(() => OnReliableDataReceiveDone != null);
            OnReliableDataReceiveDone?.Invoke(player, key, data);
        }

        /// <summary>
        /// Same wait-for-subscriber pattern as above, for progress updates on a transfer still
        /// arriving.
        /// </summary>
        public async void OnReliableDataProgress(NetworkRunner runner, PlayerRef player, ReliableKey key,
            float progress)
        {
            await UniTask.WaitUntil(() => OnReliableDataReceiving != null);
            OnReliableDataReceiving?.Invoke(player, key, progress);
        }

        public void OnObjectExitAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player)
        {
        }

        public void OnObjectEnterAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player)
        {
        }

        public void OnPlayerJoined(NetworkRunner runner, PlayerRef player)
        {
        }

        public void OnPlayerLeft(NetworkRunner runner, PlayerRef player)
        {
        }

        /// <summary>
        /// Planned shutdowns use reason Ok, so only an unexpected reason raises the failure event.
        /// This method does not clear _runner.
        /// </summary>
        public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason)
        {
            if (shutdownReason != ShutdownReason.Ok)
            {
                OnConnectedFailed?.Invoke();
            }
            LogHelper.LogWarning("Client Shutdown with Reason " + shutdownReason);
        }

        /// <summary>
        /// Fires when the runner connects to the session server, which happens during StartGame.
        /// </summary>
        public void OnConnectedToServer(NetworkRunner runner)
        {
            OnConnected?.Invoke();
        }

        /// <summary>
        /// Any disconnect, planned or not, raises the failure event.
        /// </summary>
        public void OnDisconnectedFromServer(NetworkRunner runner, NetDisconnectReason reason)
        {
            LogHelper.LogError("[ClientRunner] OnDisconnectedFromServer " + reason);
            OnConnectedFailed?.Invoke();
        }

        public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request,
            byte[] token)
        {
        }

        public void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason)
        {
            LogHelper.LogError("[ClientRunner] OnConnectFailed");
            OnConnectedFailed?.Invoke();
        }

        public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message)
        {
        }

        public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList)
        {
        }

        public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data)
        {
        }

        public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken)
        {
        }

        /// <summary>
        /// Passes the active scene's name to OnSceneLoaded, which decides whether the login screen
        /// is hidden.
        /// </summary>
        public void OnSceneLoadDone(NetworkRunner runner)
        {
            var sceneName = SceneManager.GetActiveScene().name;
            SceneTransitionFlowLogger.Log(
                "FusionScene",
                "OnSceneLoadDone",
                $"activeScene={sceneName} runner={(runner != null ? runner.name : "<null>")}",
                this);
            OnSceneLoaded?.Invoke(sceneName);
        }

        public void OnSceneLoadStart(NetworkRunner runner)
        {
        }

        #endregion

        /// <summary>
        /// Switches input polling for the current runner, so OnInput stops or resumes. Needs a
        /// started runner.
        /// </summary>
        public void EnableInput(bool isEnable)
        {
            _runner.ProvideInput = isEnable;
        }

        /// <summary>
        /// Before the first start there is no Recorder, so the call is logged and ignored.
        /// </summary>
        public void SetMicroStatus(bool isOn)
        {
            if (Recorder == null)
            {
                LogHelper.LogError("Recorder is not init yet !!!");
                return;
            }

            Recorder.RecordingEnabled = isOn;
        }

        [ContextMenu(nameof(UnBlockControllerInput))]
        public void UnBlockControllerInput()
        {
            BlockPlayerInputFromController(false);
        }

        /// <summary>
        /// Enables or disables the whole input asset at once. It is assigned in the inspector, not
        /// injected.
        /// </summary>
        public void BlockPlayerInputFromController(bool isBlocked)
        {
            if (isBlocked)
                _playerVRInputAction.Disable();
            else
                _playerVRInputAction.Enable();

            LogHelper.LogWarning($"Player controller input {isBlocked}");
        }

        #region GRAPHQL

        /// <summary>
        /// Reads _elrenexApi.User on every access instead of caching it.
        /// </summary>
        private UserApiClient _userApi => _elrenexApi.User;

        #endregion

        [SerializeField] private InputActionAsset _playerVRInputAction;


        /// <summary>
        /// Uses reason Ok, so no failure event follows. _runner keeps pointing to the shut-down
        /// runner, and the next start shuts it down again before replacing it.
        /// </summary>
        public async UniTask Disconnect()
        {
            if (_runner == null)
            {
                return;
            }

            await _runner.Shutdown(true, ShutdownReason.Ok, true);
        }

        public void BackToUserHome(bool isReconnect = false)
        {
            LogHelper.Log($"BackToUserHome");
            // A reconnect is counted up to the fourth attempt (counter values 0 through 3). After
            // that, the player is logged out and the counter resets without starting a join.
            // Non-reconnect calls always join the home world.
            if (isReconnect && _reconnectCounter > 3)
            {
                Logout(true);
                _reconnectCounter = 0;
                return;
            }

            if (isReconnect)
            {
                // Only the logout branch resets the counter, so reconnect attempts add up across
                // separate disconnects.
                _reconnectCounter += 1;
            }

            JoinWorldSession();
        }

        public void JoinUserHomeAfterLogin()
        {
            JoinWorldSession();
        }

        /// <summary>
        /// Returns the value after -session on the command line. Callers treat null or empty as no
        /// session.
        /// </summary>
        private string GetSession()
        {
            return CommandLineUtils.GetCommandArgument("-session");
        }

        /// <summary>
        /// Falls back to "Europe" when no -region argument is given.
        /// </summary>
        private string GetRegionByCmd()
        {
            var regionCmd = CommandLineUtils.GetCommandArgument("-region");
            if (string.IsNullOrEmpty(regionCmd))
            {
                regionCmd = "Europe";
            }

            return regionCmd;
        }

        /// <summary>
        /// Returns an empty string when the lookup throws or returns no country, so callers get no
        /// fixed region instead of an error.
        /// </summary>
        [ContextMenu("GetCountry")]
        public async Task<string> GetRegion()
        {
            string region = string.Empty;
            try
            {
                var myCountry = await _elrenexApi.MasterServerRegion.GetCountryAsync();
                if (myCountry != null)
                {
                    region = myCountry.region;
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError("[GetRegion] Exception failed : " + e);
                return region;
            }

            return region;
        }


        /// <summary>
        /// Looks up the user's home world id and sends the join request with the region the caller
        /// gave, skipping the session and region logic of JoinWorldSession.
        /// </summary>
        public async void JoinUserHomeWithRegion(string region)
        {
            try
            {
                var worldData = await _elrenexApi.User.GetUserHomeWorld();
                LogHelper.LogWarning($"JoinUserHomeWithRegion [{region}] UserHomeWorldId =[{worldData.id}]");
                JoinCustomWorld(region, worldData.id);
            }
            catch (GraphQLException exception)
            {
                LogHelper.LogError("[GQL Request ERROR] " + exception);
            }
        }

        /// <summary>
        /// Only sends the join request; no runner is started here. onJoinFailed runs for a response
        /// judged not ok, or for a GraphQL error.
        /// </summary>
        public async void JoinCustomWorld(string region, string worldId, Action onJoinFailed = null)
        {
            try
            {
                if (_hasJoinedBefore == true)
                {
                    LogHelper.Log($"InGameLifeTimeScope has value");
                    // After an earlier join, the in-game event data is cleared before the request,
                    // using the scope's static instance.
                    InGameLifeTimeScope.Instance.InGamePresenter.GetManager<GameEventManager>().ClearDataObjectStaticAsync();
                }

                LogHelper.LogWarning($"Requested to MasterServer \n Region [{region}] and [{worldId}]");

                var joinWorldReponse = await _elrenexApi.MasterServerJoinWorld.JoinWorldAsync(region, worldId);
                // isOk is worked out from vrWorldSession exactly as written here. Only the failure
                // callback and the log depend on it.
                var isOk = joinWorldReponse.vrWorldSession != null && joinWorldReponse.vrWorldSession.Equals(string.Empty);
                if (!isOk)
                {
                    onJoinFailed?.Invoke();
                }
                
                LogHelper.LogWarning($"Requested result isOk [{isOk}]");
                // These run even when isOk is false, so later calls still clear data and the
                // presenter is marked as not being the server.
                _hasJoinedBefore = true;
                InGameLifeTimeScope.Instance.InGamePresenter.IsServer = false;
            }
            catch (GraphQLException exception)
            {
                onJoinFailed?.Invoke();
                LogHelper.LogError("[GQL Request ERROR] " + exception);
            }
        }


        /// <summary>
        /// Reports the current runner's connection state, and false when no runner exists.
        /// </summary>
        public bool IsGameConnnected()
        {
            return _runner != null && _runner.IsConnectedToServer;
        }

        /// <summary>
        /// Reads the session from the current runner, so it needs a started, joined runner.
        /// </summary>
        public string GetCurrentSessionName()
        {
            return _runner.SessionInfo.Name;
        }

        [ContextMenu(nameof(Logout))]
        public async void Logout(bool isLogoutApi = true)
        {
            if (_playlistDataStorage != null && _playlistDataStorage.MusicPlayer != null)
            {
                _playlistDataStorage.MusicPlayer.StopCurrentPlayback();
            }

            if (isLogoutApi)
            {
                await _elrenexApi.LogoutFromCurrentSession();
            }

            _worldServiceClient?.ClearSessionCache();
            _interactionServiceClient?.ClearSessionCache();
            _profileServiceClient?.ClearSessionCache();
            _friendServiceClient?.ClearSessionCache();
            Constant.SetIsAutoLogin(false);
            // Not awaited, so the runner may still be shutting down while the scene change starts.
            Disconnect().Forget();
            Resources.UnloadUnusedAssets();
            DontDestroyKeeper.DestroyAll();
            _webSocketManager.CloseConnection();
            await ClientSceneLoader.Logout();
            Constant.SetActivePlayIntro(false);
            Constant.SetDeviceByCodeId(string.Empty);
            PlayerPrefs.Save();
            GlobalSettingsManager.SaveSettingsForCurrentUser();
            DontDestroyKeeper.DestroyOldCameraAsync();
            _reticleManager.SetControlMode(ReticleManager.ControlMode.MouseCursor);
        }

        [ContextMenu(nameof(LogoutContext))]
        public void LogoutContext()
        {
            Logout();
        }
        /// <summary>
        /// Pressing the right Ctrl key logs out with the API logout, through LogoutContext, in any
        /// build where this component is active.
        /// </summary>
        private void Update()
        {
            if(Input.GetKeyDown(KeyCode.RightControl))
                LogoutContext();
        }
    }
}
