/*
 * Builds the dependency container for the client scene. Scene objects set in the inspector are
 * registered as instances or components, the backend settings are chosen once, and the service
 * clients are registered as singleton factories built on first resolve. Each GraphQL client
 * receives its own token interceptor, which reads the shared ElrenexApi access token when a
 * request is sent. A token obtained after registration is therefore still used. Start then
 * resolves the WebSocketManager and connects it. A failed connection is only logged as a warning.
 */
using System;
using System.Collections.Generic;
using _App.Features.CLIENT.SETUP_CLIENT.Scripts;
using Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts;
using Elrenex.Core.Addressable;
using Elrenex.Core.Download;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Core.GameState;
using Elrenex.Core.Ioc;
using Elrenex.Core.Networking.GraphQL;
using Elrenex.Core.Settings;
using Elrenex.Features.Client.Runner;
using Elrenex.Service.Interaction;
using Elrenex.Service.Profile;
using Elrenex.Service.Worlds;
using Elrenex.Shared.Config.Network;
using Elrenex.Features.Client.Notifications;
using Elrenex.Shared.DataStorage;
using Elrenex.Shared.WebSocket;
using Elrenex.Shared.WebSocket.Notifications;
using TORREBEX.UI.Management;
using UnityEngine;
using VContainer;

namespace Elrenex.Features.Client
{
    /// <summary>
    /// The client scene's root scope: registers what the client's [Inject] fields ask for and injects the
    /// scene components marked [Injectable(Scope.CLIENT_ROOT)].
    /// </summary>
    public class ClientRootLifetimeScope : SingletonNamedLifetimeScope<ClientRootLifetimeScope>
    {
        [SerializeField] private GlobalSettingsManager _globalSettingsManager;
        [SerializeField] private ProcessingManagerForComponent _processingManagerForComponent;
        [SerializeField] private ProcessingManagerForDownload _processingManagerForDownload;
        [SerializeField] private PlaylistDataStorage _playlistDataStorage;
        [SerializeField] private ElrenexNetworkConfig _elrenexNetworkConfig;
        [SerializeField] private ClientRunner _clientRunner;
        [SerializeField] private ScreenManager _screenManager;
        [SerializeField] private PopupManager _popupManager;
        [SerializeField] private WindowManager _windowManager;
        [SerializeField] private ReticleManager _reticleManager;

        /// <summary>Where the backend answers; null reads the settings shipped beside the program.</summary>
        [SerializeField] private ElrenexApiSettings _apiSettings;

        public override string ScopeName => nameof(Scope.CLIENT_ROOT);

        protected override void Configure(IContainerBuilder builder)
        {
            builder.RegisterInstance(_globalSettingsManager);
            // Scoped aliases (@org/package@version) find their catalogs through the scoped registry.
            builder.RegisterInstance(new MultiProjectAddressableLoader(new Dictionary<string, string>()));
            // The factory resolves the loader registered just above, so downloads share that one
            // instance.
            builder.Register<IDownloadManager>(r => new DownloadManager(r.Resolve<MultiProjectAddressableLoader>()), Lifetime.Singleton);
            builder.RegisterInstance(_processingManagerForComponent);
            // The backend clients, at the endpoints of the settings shipped beside the program.
            var settings = _apiSettings ?? ElrenexApiSettings.Load();
            // The chosen settings are registered so constructor-injected types such as
            // NotificationDataManager can resolve them.
            builder.RegisterInstance(settings);
            // The factory captures the local settings rather than resolving them, so it always
            // uses the same object.
            builder.Register(r => new ElrenexApi(settings), Lifetime.Singleton);
            // Each call builds a new list and interceptor for one client. The lambda reads
            // api.AccessToken at send time, not when the client is registered.
            List<IRequestInterceptor> TokenInterceptors(IObjectResolver r)
            {
                var api = r.Resolve<ElrenexApi>();
                return new List<IRequestInterceptor> { new TokenHeaderInterceptor(() => api.AccessToken) };
            }
            // A setting that is not an absolute URI makes the Uri constructor throw when this
            // client is first resolved.
            builder.Register(r => new WorldServiceClient(new Uri(settings.WorldGraphQL), TokenInterceptors(r)), Lifetime.Singleton);
            builder.Register(r => new InteractionServiceClient(new Uri(settings.InteractionGraphQL), TokenInterceptors(r)), Lifetime.Singleton);
            builder.Register(r => new ProfileServiceClient(new Uri(settings.ProfileGraphQL), TokenInterceptors(r)), Lifetime.Singleton);
            // The friend client uses the same endpoint as the profile client.
            builder.Register(r => new FriendServiceClient(new Uri(settings.ProfileGraphQL), TokenInterceptors(r)), Lifetime.Singleton);
            builder.Register(r => new WebSocketManager(settings.WebSocket, r.Resolve<ElrenexApi>()), Lifetime.Singleton);
            // Register<T> lets the container pick the constructor and resolve its parameters.
            // NotificationDataManager below needs ElrenexApiSettings and ElrenexApi, both of which
            // are registered above.
            builder.Register<NotificationScheduler>(Lifetime.Singleton);
            builder.Register<ClientDataStorage>(Lifetime.Singleton);
            builder.Register<JoinWorldRequester>(Lifetime.Singleton);
            builder.RegisterInstance(_screenManager);
            builder.RegisterInstance(_popupManager);
            builder.RegisterInstance(_windowManager);
            builder.Register<NotificationDataManager>(Lifetime.Singleton);
            builder.RegisterInstance(_reticleManager);
            builder.RegisterInstance(_elrenexNetworkConfig);
            // RegisterComponent also injects into the existing component, unlike the plain
            // RegisterInstance calls above.
            builder.RegisterComponent(_processingManagerForDownload);
            builder.RegisterComponent(_playlistDataStorage);
            builder.RegisterComponent(_clientRunner);
        }

        /// <summary>
        /// The client listens to its notifications (match found, invitations) from the start.
        /// </summary>
        private async void Start()
        {
            // Start is async void, so an exception not caught here would go unobserved by any
            // caller. The catch turns a failed connect into a warning.
            try
            {
                await Container.Resolve<WebSocketManager>().ConnectAsync();
            }
            catch (Exception e)
            {
                Debug.LogWarning("[ClientRootLifetimeScope] The notification socket did not connect: " + e.Message);
            }
        }
    }
}
