using Elrenex.Core.SceneLoader;
using Elrenex.Features.Client;
using UnityEngine;
using UnityStandIn;

namespace Elrenex.Examples.ClientHost
{
    /// <summary>
    /// What the client's scenes hold (scenes are not written, so this builds their objects):
    /// the boot scene's GameModeSceneLoader set to CLIENT, and the "1_CLIENT" scene's root scope and components.
    /// </summary>
    public static class ClientScenes
    {
        public const string Boot = "0_BOOT";
        public const string Client = "1_CLIENT";

        public static void Register()
        {
            UnityHost.RegisterScene(Boot, BuildBoot);
            UnityHost.RegisterScene(Client, BuildClient);
        }

        static void BuildBoot()
        {
            var loader = new GameObject("GameModeSceneLoader").AddComponent<GameModeSceneLoader>();
            UnityHost.SetField(loader, "_gameMode", GameModes.CLIENT);
        }

        static void BuildClient()
        {
            new GameObject("ClientRootLifetimeScope").AddComponent<ClientRootLifetimeScope>();
        }
    }
}
