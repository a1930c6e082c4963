using System;
using System.Linq;
using BackendStandIn;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Examples.ClientHost;
using Elrenex.Features.Client;
using Elrenex.Features.Client.Runner;
using FusionStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using VContainer;

namespace Elrenex.Tests.Client
{
    /// <summary>
    /// The client started as the program starts it (boot scene, then "1_CLIENT" with its root scope),
    /// its settings pointing at a backend stand-in that knows the user's home "home-1", the region
    /// lookup, the join request, logout, two trending worlds and their details.
    /// </summary>
    internal sealed class ClientWorld : IDisposable
    {
        public readonly Backend Backend = Backend.Start();
        /// <summary>
        /// These counters are raised by ClientRunner's static OnConnected and OnConnectedFailed
        /// events.
        /// </summary>
        public int Connected, Failed;
        /// <summary>
        /// Null until OnServerChanged fires, and after that the last value it passed.
        /// </summary>
        public bool? ServerChanged;

        public ClientWorld(string sessionScene = null)
        {
            Backend.AnswerData("GetCountry", new { getCountry = new { country = "VN", region = "asia" } });
            Backend.AnswerData("GetUserHomeWorld", new { GetUserHomeWorld = new { id = "home-1" } });
            Backend.AnswerData("JoinWorld", new { joinWorld = new { vrWorldSession = "" } });
            Backend.AnswerData("Logout", new { logout = true });
            Backend.AnswerData("GetTrendingWorlds", new { getTrendingWorlds = new[] { new { world_id = "w-1", name = "Plaza" }, new { world_id = "w-2", name = "Stage" } } });
            Backend.AnswerData("GetWorldByID", new { getWorldByID = new { world_id = "w-2", metadata = new { name = "Stage" } } });
            var root = Backend.BaseUrl;
            // These settings are static and must be in place before Boot, so every service in the
            // booted client uses this backend.
            ClientScenes.ApiSettings = new ElrenexApiSettings
            {
                UserGraphQL = root + "/user/graphql", AvatarGraphQL = root + "/avatar/graphql", AuthGraphQL = root + "/auth/graphql",
                MasterServerGraphQL = root + "/master/graphql", WorldGraphQL = root + "/world/graphql", InteractionGraphQL = root + "/interaction/graphql",
                ProfileGraphQL = root + "/profile/graphql", RestApi = root + "/api", WebSocket = $"ws://127.0.0.1:{Backend.Port}/ws",
            };
            FusionHost.StartGameAnswer = null;
            FusionHost.SessionScene = sessionScene == null ? null : _ => sessionScene;
            // The events are static. Without the unsubscribes in Dispose, a later world's events
            // would also bump this world's counters.
            ClientRunner.OnConnected += OnConnected;
            ClientRunner.OnConnectedFailed += OnFailed;
            ClientRunner.OnServerChanged += OnServerChanged;
            ClientScenes.Register();
            UnityHost.Boot(ClientScenes.Boot, typeof(ClientRootLifetimeScope).Assembly);
            UnityHost.RealTime = false;
            // Construction only finishes once the client scene is active and exactly one websocket
            // is open on the backend.
            Wait(() => SceneManager.GetActiveScene().name == ClientScenes.Client && Backend.OpenSockets == 1);
        }

        /// <summary>
        /// Looked up on every read, so after a scene reload it returns the new runner.
        /// </summary>
        public ClientRunner Runner => UnityEngine.Object.FindObjectOfType<ClientRunner>();
        public T Resolve<T>() => ClientRootLifetimeScope.Instance.Container.Resolve<T>();
        public bool Requested(string operation) => Backend.Requests.Any(r => r.OperationName == operation);

        public static void Wait(Func<bool> done)
        {
            if (!UnityHost.RunUntil(done, 10)) throw new TimeoutException("The condition did not come true.");
        }

        /// <summary>What the master server sends once it has matched the join request.</summary>
        public void PushMatchFound(bool success, string session)
        {
            // Sends a match_found event for world "home-1" over the open socket. A failed match
            // carries errorCode NO_SERVER, and the call blocks until the send completes.
            Backend.PushAsync($"{{\"event\":\"match_found\",\"status\":\"ok\",\"data\":{{\"success\":{(success ? "true" : "false")},\"session\":\"{session}\",\"worldId\":\"home-1\",\"errorCode\":\"{(success ? "" : "NO_SERVER")}\",\"message\":\"matched\"}}}}").Wait();
        }

        private void OnConnected() => Connected++;
        private void OnFailed() => Failed++;
        private void OnServerChanged(bool done) => ServerChanged = done;

        /// <summary>
        /// The handlers are removed and the engine quits before the statics are reset and the
        /// backend is stopped.
        /// </summary>
        public void Dispose()
        {
            ClientRunner.OnConnected -= OnConnected;
            ClientRunner.OnConnectedFailed -= OnFailed;
            ClientRunner.OnServerChanged -= OnServerChanged;
            UnityHost.Quit();
            FusionHost.StartGameAnswer = null;
            FusionHost.SessionScene = null;
            ClientScenes.ApiSettings = null;
            Backend.Dispose();
        }
    }
}
