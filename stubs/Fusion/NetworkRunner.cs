// Stand-in for Photon Fusion's session side (NetworkRunner, StartGame, callbacks, input, scene info): a local runner whose StartGame answers from FusionStandIn.FusionHost.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fusion.Photon.Realtime;
using Fusion.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fusion
{
    public enum GameMode { Single = 1, Shared, Server, Host, Client }

    public enum ShutdownReason { Ok, GameNotFound, AlreadyRunning }

    /// <summary>Marks a behaviour whose callbacks user code may call.</summary>
    public interface IPublicFacingInterface { }

    public interface INetworkSceneManager { }

    public interface INetworkInput { }

    public class StartGameArgs
    {
        public GameMode GameMode;
        public INetworkSceneManager SceneManager;
        public NetworkSceneInfo? Scene;
        public string SessionName;
        public string CustomLobbyName;
        public bool DisableNATPunchthrough;
        public FusionAppSettings CustomPhotonAppSettings;
    }

    public class StartGameResult
    {
        public bool Ok => ShutdownReason == ShutdownReason.Ok;
        public ShutdownReason ShutdownReason { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class SessionInfo
    {
        public string Name { get; set; }
        public string Region { get; set; }
    }

    /// <summary>What a runner's input callbacks fill in one poll: the last Set wins.</summary>
    public class NetworkInput
    {
        internal object Data;

        public void Set<T>(T input) where T : struct, INetworkInput => Data = input;
    }

    public struct ReliableKey { }

    public class HostMigrationToken { }

    public struct SimulationMessagePtr { }

    public static class NetworkRunnerCallbackArgs
    {
        public class ConnectRequest
        {
        }
    }

    public interface INetworkRunnerCallbacks
    {
        void OnObjectExitAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player);
        void OnObjectEnterAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player);
        void OnPlayerJoined(NetworkRunner runner, PlayerRef player);
        void OnPlayerLeft(NetworkRunner runner, PlayerRef player);
        void OnInput(NetworkRunner runner, NetworkInput input);
        void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input);
        void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason);
        void OnConnectedToServer(NetworkRunner runner);
        void OnDisconnectedFromServer(NetworkRunner runner, NetDisconnectReason reason);
        void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token);
        void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason);
        void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message);
        void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList);
        void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data);
        void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken);
        void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ReliableKey key, ArraySegment<byte> data);
        void OnReliableDataProgress(NetworkRunner runner, PlayerRef player, ReliableKey key, float progress);
        void OnSceneLoadDone(NetworkRunner runner);
        void OnSceneLoadStart(NetworkRunner runner);
    }

    /// <summary>
    /// One game session. StartGame asks FusionHost.StartGameAnswer; on Ok the runner is connected,
    /// raises OnConnectedToServer, and spawns the NetworkObjects of the loaded scenes (state authority
    /// unless it joined as a client). On its first tick it loads the scene the session runs
    /// (FusionHost.SessionScene), between OnSceneLoadStart and OnSceneLoadDone. While running it polls
    /// input each frame when ProvideInput is set and runs FixedUpdateNetwork once a frame.
    /// </summary>
    public class NetworkRunner : MonoBehaviour
    {
        private readonly List<INetworkRunnerCallbacks> _callbacks = new List<INetworkRunnerCallbacks>();
        private readonly List<NetworkObject> _objects = new List<NetworkObject>();

        public bool IsRunning { get; private set; }
        public bool IsConnectedToServer { get; private set; }
        public bool ProvideInput { get; set; }
        public GameMode GameMode { get; private set; }
        public SessionInfo SessionInfo { get; private set; } = new SessionInfo();

        /// <summary>The input the last poll produced (what would be sent to the server).</summary>
        public object LastInput { get; private set; }

        private double _startTime;
        private string _sessionScene;

        /// <summary>Seconds per simulation tick.</summary>
        public float DeltaTime => Time.fixedDeltaTime;

        /// <summary>The simulation tick: 1 when the session starts, then following the engine clock.</summary>
        public int Tick => IsRunning ? 1 + (int)((Time.unscaledTimeAsDouble - _startTime) / DeltaTime) : 0;

        /// <summary>
        /// Unlike Fusion, where DeltaTime is one over the tick rate in its config and ticks advance
        /// in its own loop, this stub takes DeltaTime from Unity's fixed timestep and Tick from the
        /// unscaled clock since StartGame.
        /// </summary>
        public float SimulationTime => Tick * DeltaTime;

        /// <summary>This peer's player (stand-in: a run may set it).</summary>
        public PlayerRef LocalPlayer { get; set; }

        public void AddCallbacks(params INetworkRunnerCallbacks[] callbacks)
        {
            foreach (var callback in callbacks)
                if (callback != null && !_callbacks.Contains(callback))
                    _callbacks.Add(callback);
        }

        public async Task<StartGameResult> StartGame(StartGameArgs args)
        {
            if (IsRunning)
                return new StartGameResult { ShutdownReason = ShutdownReason.AlreadyRunning, ErrorMessage = "The runner is already running." };
            GameMode = args.GameMode;
            var answer = FusionStandIn.FusionHost.StartGameAnswer;
            var result = answer != null ? await answer(this, args) : new StartGameResult();
            if (!result.Ok)
            {
                // a start that fails shuts the runner down with the failure's reason
                Invoke(c => c.OnShutdown(this, result.ShutdownReason));
                return result;
            }
            IsRunning = true;
            _startTime = Time.unscaledTimeAsDouble;
            IsConnectedToServer = true;
            // callbacks on the runner's own object (e.g. NetworkEvents) join by themselves
            AddCallbacks(GetComponents<INetworkRunnerCallbacks>());
            SessionInfo = new SessionInfo { Name = args.SessionName, Region = args.CustomPhotonAppSettings?.FixedRegion };
            // StartGameArgs.Scene and SceneManager are ignored here and the scene comes from
            // FusionHost.SessionScene, whereas Fusion loads the given Scene through the given
            // scene manager.
            _sessionScene = FusionStandIn.FusionHost.SessionScene?.Invoke(args);
            Invoke(c => c.OnConnectedToServer(this));
            foreach (var obj in FindObjectsOfType<NetworkObject>())
                Attach(obj);
            return result;
        }

        /// <summary>
        /// forceShutdownProcedure is ignored in this stub, and OnShutdown is raised only for a
        /// runner that was running; in Fusion that flag runs the shutdown steps even when the
        /// runner is not running.
        /// </summary>
        public Task Shutdown(bool destroyGameObject = true, ShutdownReason shutdownReason = ShutdownReason.Ok, bool forceShutdownProcedure = false)
        {
            bool wasRunning = IsRunning;
            IsRunning = false;
            IsConnectedToServer = false;
            foreach (var obj in _objects.ToList())
                obj.Detach();
            _objects.Clear();
            if (wasRunning)
                Invoke(c => c.OnShutdown(this, shutdownReason));
            if (destroyGameObject && this != null)
                Destroy(gameObject);
            return Task.CompletedTask;
        }

        /// <summary>Calls every registered callback in order (what the session does when something happens).</summary>
        public void Invoke(Action<INetworkRunnerCallbacks> call)
        {
            foreach (var callback in _callbacks.ToList())
                call(callback);
        }

        internal void Attach(NetworkObject obj)
        {
            if (_objects.Contains(obj)) return;
            _objects.Add(obj);
            // Every attached object gets state authority unless the mode is Client, Shared mode
            // included, where Fusion instead gives each object's state authority to a single
            // player.
            obj.Attach(this, GameMode != GameMode.Client);
        }

        /// <summary>
        /// Runs once per Unity physics step; the polled input is only kept in LastInput and never
        /// sent, whereas Fusion runs FixedUpdateNetwork per simulation tick and, in client-server
        /// modes, resimulates past ticks.
        /// </summary>
        private void FixedUpdate()
        {
            if (!IsRunning) return;
            if (_sessionScene != null)
                LoadSessionScene();
            if (ProvideInput)
            {
                var input = new NetworkInput();
                Invoke(c => c.OnInput(this, input));
                LastInput = input.Data;
            }
            foreach (var obj in _objects.ToList())
                obj.FixedUpdateNetwork();
        }

        private void LoadSessionScene()
        {
            var sceneName = _sessionScene;
            _sessionScene = null;
            Invoke(c => c.OnSceneLoadStart(this));
            SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single).completed += _ =>
            {
                if (!IsRunning) return;
                foreach (var obj in FindObjectsOfType<NetworkObject>())
                    Attach(obj);
                Invoke(c => c.OnSceneLoadDone(this));
            };
        }

        /// <summary>The render pass: runs the [OnChangedRender] callbacks of changed networked properties.</summary>
        private void Update()
        {
            if (!IsRunning) return;
            foreach (var obj in _objects.ToList())
                obj.Render();
        }

        private void OnDestroy()
        {
            if (IsRunning) Shutdown(false);
        }
    }

    /// <summary>The networked identity of a GameObject; valid while a running runner holds it.</summary>
    public class NetworkObject : MonoBehaviour
    {
        public NetworkRunner Runner { get; private set; }
        public bool IsValid => Runner != null && Runner.IsRunning;
        public bool HasStateAuthority { get; private set; }

        internal void Attach(NetworkRunner runner, bool stateAuthority)
        {
            Runner = runner;
            HasStateAuthority = stateAuthority;
            foreach (var behaviour in GetComponentsInChildren<NetworkBehaviour>(true))
            {
                ChangedRender.Snapshot(behaviour);
                behaviour.Spawned();
            }
        }

        internal void Render()
        {
            foreach (var behaviour in GetComponentsInChildren<NetworkBehaviour>())
                ChangedRender.Render(behaviour);
        }

        internal void FixedUpdateNetwork()
        {
            foreach (var behaviour in GetComponentsInChildren<NetworkBehaviour>())
                behaviour.FixedUpdateNetwork();
        }

        internal void Detach()
        {
            var runner = Runner;
            foreach (var behaviour in GetComponentsInChildren<NetworkBehaviour>(true))
                behaviour.Despawned(runner, false);
            Runner = null;
            HasStateAuthority = false;
        }
    }

    public abstract class SimulationBehaviour : MonoBehaviour
    {
        public NetworkRunner Runner => Object != null ? Object.Runner : null;
        public NetworkObject Object => GetComponentInParent<NetworkObject>();
    }

    public abstract class NetworkBehaviour : SimulationBehaviour
    {
        public virtual void Spawned() { }
        public virtual void FixedUpdateNetwork() { }
        public virtual void Despawned(NetworkRunner runner, bool hasState) { }
    }

    /// <summary>Relays the runner callbacks to UnityEvents set on the object.</summary>
    public class NetworkEvents : MonoBehaviour, INetworkRunnerCallbacks
    {
        [Serializable] public class InputEvent : UnityEngine.Events.UnityEvent<NetworkRunner, NetworkInput> { }

        /// <summary>
        /// Only OnInput reaches a UnityEvent here and the other callbacks do nothing, whereas
        /// Fusion's NetworkEvents also has UnityEvents for callbacks such as player joined and
        /// shutdown.
        /// </summary>
        public InputEvent OnInput = new InputEvent();

        void INetworkRunnerCallbacks.OnInput(NetworkRunner runner, NetworkInput input) => OnInput.Invoke(runner, input);
        public void OnObjectExitAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player) { }
        public void OnObjectEnterAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player) { }
        public void OnPlayerJoined(NetworkRunner runner, PlayerRef player) { }
        public void OnPlayerLeft(NetworkRunner runner, PlayerRef player) { }
        public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input) { }
        public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason) { }
        public void OnConnectedToServer(NetworkRunner runner) { }
        public void OnDisconnectedFromServer(NetworkRunner runner, NetDisconnectReason reason) { }
        public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token) { }
        public void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason) { }
        public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message) { }
        public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList) { }
        public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data) { }
        public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken) { }
        public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ReliableKey key, ArraySegment<byte> data) { }
        public void OnReliableDataProgress(NetworkRunner runner, PlayerRef player, ReliableKey key, float progress) { }
        public void OnSceneLoadDone(NetworkRunner runner) { }
        public void OnSceneLoadStart(NetworkRunner runner) { }
    }

    public struct SceneRef
    {
        private int _index;

        public static SceneRef FromIndex(int index) => new SceneRef { _index = index + 1 };
        public bool IsValid => _index > 0;
        public int AsIndex => _index - 1;
        public override string ToString() => IsValid ? $"[Scene #{AsIndex}]" : "[Scene None]";
    }

    /// <summary>The scenes a session runs.</summary>
    public struct NetworkSceneInfo
    {
        private List<(SceneRef Scene, LoadSceneMode Mode)> _scenes;

        /// <summary>
        /// localPhysicsMode and activeOnLoad are ignored in this stub, which only records the scene
        /// and its load mode.
        /// </summary>
        public bool AddSceneRef(SceneRef sceneRef, LoadSceneMode loadSceneMode = LoadSceneMode.Single, LocalPhysicsMode localPhysicsMode = LocalPhysicsMode.None, bool activeOnLoad = false)
        {
            if (!sceneRef.IsValid) return false;
            (_scenes ??= new List<(SceneRef, LoadSceneMode)>()).Add((sceneRef, loadSceneMode));
            return true;
        }

        public override string ToString() => $"[NetworkSceneInfo {string.Join(", ", _scenes?.Select(s => s.Scene.ToString()) ?? Enumerable.Empty<string>())}]";
    }

    public class NetworkSceneManagerDefault : MonoBehaviour, INetworkSceneManager { }
}

namespace Fusion.Sockets
{
    public struct NetAddress
    {
        public override string ToString() => "[NetAddress]";
    }

    public enum NetDisconnectReason { Unknown, Timeout }

    public enum NetConnectFailedReason { Timeout = 1 }
}

namespace Fusion.Photon.Realtime
{
    public class FusionAppSettings
    {
        public bool UseNameServer = true;
        public string FixedRegion;

        public FusionAppSettings GetCopy() => (FusionAppSettings)MemberwiseClone();
    }

    public class PhotonAppSettings : ScriptableObject
    {
        /// <summary>
        /// Only Global sets this, so Global is always a new default instance in this stub, unlike
        /// Fusion, which loads the project's PhotonAppSettings asset.
        /// </summary>
        private static PhotonAppSettings _global;

        /// <summary>The project's Photon settings asset (a fresh one when none was loaded).</summary>
        public static PhotonAppSettings Global => _global != null ? _global : _global = CreateInstance<PhotonAppSettings>();

        public FusionAppSettings AppSettings = new FusionAppSettings();
    }
}

namespace FusionStandIn
{
    using Fusion;

    /// <summary>The Photon cloud's part: how StartGame answers (default: Ok; a run sets it to make a start fail) and which scene a session runs.</summary>
    public static class FusionHost
    {
        public static Func<NetworkRunner, StartGameArgs, Task<StartGameResult>> StartGameAnswer;

        /// <summary>The scene a started session runs (the server's choice), or null for none.</summary>
        public static Func<StartGameArgs, string> SessionScene;

        /// <summary>Answers every StartGame with the reason given (Ok for a good session).</summary>
        public static void AnswerWith(ShutdownReason reason, string message = null) =>
            StartGameAnswer = (runner, args) => Task.FromResult(new StartGameResult { ShutdownReason = reason, ErrorMessage = message });
    }
}
