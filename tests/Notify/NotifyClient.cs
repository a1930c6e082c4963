using System.Linq;
using System.Threading.Tasks;
using BackendStandIn;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Examples.ClientHost;
using Elrenex.Features.Client;
using UnityEngine;
using UnityStandIn;
using VContainer;
using Xunit;

namespace Elrenex.Tests.Notify
{
    /// <summary>
    /// Starts the client scene against a backend stand-in. Tests stay synchronous: the flows they
    /// start resume on the engine's main thread while frames run.
    /// </summary>
    internal static class NotifyClient
    {
        public static void Start(Backend backend)
        {
            var root = backend.BaseUrl;
            ClientScenes.ApiSettings = new ElrenexApiSettings
            {
                UserGraphQL = root + "/user/graphql", AvatarGraphQL = root + "/avatar/graphql", AuthGraphQL = root + "/auth/graphql",
                MasterServerGraphQL = root + "/master/graphql", WorldGraphQL = root + "/world/graphql", InteractionGraphQL = root + "/interaction/graphql",
                ProfileGraphQL = root + "/profile/graphql", RestApi = root + "/api", WebSocket = $"ws://127.0.0.1:{backend.Port}/ws",
            };
            ClientScenes.Register();
            UnityHost.Boot(ClientScenes.Client, typeof(ClientRootLifetimeScope).Assembly);
        }

        public static void Stop(Backend backend)
        {
            UnityHost.Quit();
            ClientScenes.ApiSettings = null;
            backend.Dispose();
        }

        public static T Resolve<T>() => ClientRootLifetimeScope.Instance.Container.Resolve<T>();

        public static T Find<T>(string name) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>(true).Single(c => c.name == name);

        /// <summary>
        /// Fails the test if RunUntil gives up. Result rethrows a faulted task's exception wrapped
        /// in an AggregateException.
        /// </summary>
        public static T Run<T>(Task<T> task)
        {
            Assert.True(UnityHost.RunUntil(() => task.IsCompleted));
            return task.Result;
        }

        /// <summary>
        /// The continuation calls Wait, so a faulted task throws inside it and Run's Result
        /// rethrows that. TaskScheduler.Default runs the continuation on the thread pool rather
        /// than waiting for the engine thread.
        /// </summary>
        public static void Run(Task task) => Run(task.ContinueWith(t => { t.Wait(); return true; }, TaskScheduler.Default));
    }
}
