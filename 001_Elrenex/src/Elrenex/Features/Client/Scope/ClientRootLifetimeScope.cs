using System.Collections.Generic;
using Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts;
using Elrenex.Core.Addressable;
using Elrenex.Core.Download;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Core.GameState;
using Elrenex.Core.Ioc;
using Elrenex.Core.Settings;
using Elrenex.Shared.Config.Network;
using Elrenex.Features.Client.Notifications;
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
        [SerializeField] private ScreenManager _screenManager;
        [SerializeField] private PopupManager _popupManager;
        [SerializeField] private WindowManager _windowManager;
        [SerializeField] private ElrenexApiSettings _apiSettings;

        public override string ScopeName => nameof(Scope.CLIENT_ROOT);

        protected override void Configure(IContainerBuilder builder)
        {
            builder.RegisterInstance(_globalSettingsManager);
            // Scoped aliases (@org/package@version) find their catalogs through the scoped registry.
            builder.RegisterInstance(new MultiProjectAddressableLoader(new Dictionary<string, string>()));
            builder.Register<IDownloadManager>(r => new DownloadManager(r.Resolve<MultiProjectAddressableLoader>()), Lifetime.Singleton);
            builder.RegisterInstance(_processingManagerForComponent);
            // The backend clients, at the endpoints of the scene's settings (those shipped beside the program).
            builder.RegisterInstance(_apiSettings);
            builder.Register(r => new ElrenexApi(r.Resolve<ElrenexApiSettings>()), Lifetime.Singleton);
            builder.RegisterInstance(_elrenexNetworkConfig);
            builder.RegisterComponent(_processingManagerForDownload);
            builder.RegisterComponent(_playlistDataStorage);
            builder.RegisterInstance(_screenManager);
            builder.RegisterInstance(_popupManager);
            builder.RegisterInstance(_windowManager);
            builder.Register<NotificationDataManager>(Lifetime.Singleton);
        }
    }
}
