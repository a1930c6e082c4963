using System;
using System.Linq;
using System.Threading.Tasks;
using BackendStandIn;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Core.Ioc;
using Elrenex.Examples.ClientHost;
using Elrenex.Features.Client;
using Elrenex.Features.Client.Runner;
using Elrenex.Service.Interaction;
using Elrenex.Service.Profile;
using Elrenex.Service.Worlds;
using Elrenex.Shared.Config.Network;
using Elrenex.Shared.DataStorage;
using RENLELOR.Features.MainMenu;
using RENLELOR.Features.MainMenu.Notifications;
using TORREBEX.UI.Management;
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
            ClientScenes.Register(new ElrenexApiSettings
            {
                UserGraphQL = root + "/user/graphql", AvatarGraphQL = root + "/avatar/graphql", AuthGraphQL = root + "/auth/graphql",
                MasterServerGraphQL = root + "/master/graphql", RestApi = root + "/api",
            });
            UnityHost.Boot(ClientScenes.Client, typeof(ClientRootLifetimeScope).Assembly);
        }

        /// <summary>
        /// Then loads the main menu's events and notifications panels as the client scene builds
        /// them, with PendingClientScope for the registrations they need that the root scope does
        /// not have yet.
        /// </summary>
        public static void StartWithPanels(Backend backend)
        {
            Start(backend);
            var leftWindow = ClientRootLifetimeScope.Instance.Container.Resolve<ScreenManager>().GetScreen<MainMenuScreen>().LeftWindow;
            var popupHelper = UnityEngine.Object.FindObjectOfType<PopupHelper>();
            UnityHost.Load(() =>
            {
                var scope = new GameObject("PendingClientScope").AddComponent<PendingClientScope>();
                scope.parent = ClientRootLifetimeScope.Instance;
                scope.Root = backend.BaseUrl;
                ClientNotificationScene.Build(leftWindow, popupHelper);
            });
        }

        public static T Resolve<T>() =>
            (PendingClientScope.Instance != null ? PendingClientScope.Instance.Container : ClientRootLifetimeScope.Instance.Container).Resolve<T>();

        public static T Find<T>(string name) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>(true).Single(c => c.name == name);

        public static T Run<T>(Task<T> task)
        {
            Assert.True(UnityHost.RunUntil(() => task.IsCompleted));
            return task.Result;
        }

        public static void Run(Task task) => Run(task.ContinueWith(t => { t.Wait(); return true; }, TaskScheduler.Default));
    }

    /// <summary>
    /// Stands in for the client area's root-scope registrations that have not landed: the service
    /// clients at the backend, the client's data, and the join requester over a ClientRunner that
    /// is not in the scene (inactive, with the API and network config the root scope gives it).
    /// </summary>
    internal class PendingClientScope : SingletonNamedLifetimeScope<PendingClientScope>
    {
        public string Root;

        public override string ScopeName => nameof(Scope.CLIENT_ROOT);

        protected override void Configure(IContainerBuilder builder)
        {
            builder.RegisterInstance(new FriendServiceClient(new Uri(Root + "/friend/graphql")));
            builder.RegisterInstance(new ProfileServiceClient(new Uri(Root + "/profile/graphql")));
            builder.RegisterInstance(new WorldServiceClient(new Uri(Root + "/world/graphql")));
            builder.RegisterInstance(new InteractionServiceClient(new Uri(Root + "/interaction/graphql")));
            builder.RegisterInstance(new ClientDataStorage());
            builder.Register(r =>
            {
                var go = new GameObject("ClientRunner");
                go.SetActive(false);
                var runner = go.AddComponent<ClientRunner>();
                UnityHost.SetField(runner, "_elrenexApi", r.Resolve<ElrenexApi>());
                UnityHost.SetField(runner, "_elrenexNetworkConfig", r.Resolve<ElrenexNetworkConfig>());
                return new JoinWorldRequester(r.Resolve<WorldServiceClient>(), runner);
            }, Lifetime.Singleton);
        }
    }
}
