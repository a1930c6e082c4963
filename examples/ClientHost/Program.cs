using System;
using System.Globalization;
using Elrenex.Features.Client;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;

namespace Elrenex.Examples.ClientHost
{
    /// <summary>
    /// Starts the client as Unity would: boot scene first, which loads "1_CLIENT"; then runs frames until the
    /// program quits, or for the seconds given as the first argument.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : double.PositiveInfinity;
            ClientScenes.Register();
            UnityHost.Boot(ClientScenes.Boot, typeof(Elrenex.Core.SceneLoader.GameModeSceneLoader).Assembly);
            SceneManager.sceneLoaded += (scene, mode) => Debug.Log(scene.name == ClientScenes.Client
                ? $"[ClientHost] Scene \"{scene.name}\" loaded; root scope built: {ClientRootLifetimeScope.Instance?.Container != null}"
                : $"[ClientHost] Scene \"{scene.name}\" loaded");
            UnityHost.RunFor(seconds);
            UnityHost.Quit();
            Debug.Log("[ClientHost] Quit");
            return 0;
        }
    }
}
