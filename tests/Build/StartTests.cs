using Elrenex.Core.VContainer.Demo;
using Elrenex.Examples.ClientHost;
using Elrenex.Features.Client;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

namespace Elrenex.Tests.Build
{
    public class StartTests
    {
        [Fact]
        public void Boot_scene_loads_the_client_scene_with_its_root_scope()
        {
            // The client scenes must be registered before Boot can load the boot scene by name.
            ClientScenes.Register();
            UnityHost.Boot(ClientScenes.Boot, typeof(ClientRootLifetimeScope).Assembly);

            Assert.True(UnityHost.RunUntil(() => SceneManager.GetActiveScene().name == ClientScenes.Client, 5));
            Assert.NotNull(ClientRootLifetimeScope.Instance.Container);
            UnityHost.Quit();
        }

        [Fact]
        public void Scope_injects_its_components_before_their_Awake()
        {
            UnityHost.Boot();
            UnityHost.Load(() =>
            {
                // The controller is added before its scope, yet it still gets injected before its
                // Awake, which logs the greeting.
                new GameObject("Controller").AddComponent<MyObjectController>();
                new GameObject("Scope").AddComponent<LifetimeScope1>();
            });

            Assert.Contains(UnityHost.Logs, log => log.Message == "Hello World 1!");
        }

        [Fact]
        public void A_component_of_another_scope_is_not_injected()
        {
            UnityHost.Boot();
            UnityHost.Load(() =>
            {
                // LifetimeScope2 does not provide what the controller needs. The test expects no
                // greeting and an exception-level log entry instead.
                new GameObject("Scope").AddComponent<LifetimeScope2>();
                new GameObject("Controller").AddComponent<MyObjectController>();
            });

            Assert.DoesNotContain(UnityHost.Logs, log => log.Message == "Hello World 1!");
            Assert.Contains(UnityHost.Logs, log => log.Type == LogType.Exception);
        }
    }
}
