using Elrenex.Core.Ioc;
using Elrenex.Core.Settings;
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

        public override string ScopeName => nameof(Scope.CLIENT_ROOT);

        protected override void Configure(IContainerBuilder builder)
        {
            builder.RegisterInstance(_globalSettingsManager);
        }
    }
}
