using System;
using System.IO;
using System.Reflection;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Core.GameState;
using Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts;
using Elrenex.Core.Localization.Runtime;
using Elrenex.Core.SceneLoader;
using Elrenex.Core.Settings;
using Elrenex.Core.UI.Theme.Runtime.Data;
using Elrenex.Features.Client;
using Elrenex.Shared.Config.Network;
using TORREBEX.UI.Management;
using Newtonsoft.Json;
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

        /// <summary>The client scene's backend settings are those shipped beside the program unless given.</summary>
        public static void Register(ElrenexApiSettings apiSettings = null)
        {
            UnityHost.RegisterScene(Boot, BuildBoot);
            UnityHost.RegisterScene(Client, () => BuildClient(apiSettings ?? ElrenexApiSettings.Load()));
        }

        static void BuildBoot()
        {
            var loader = new GameObject("GameModeSceneLoader").AddComponent<GameModeSceneLoader>();
            UnityHost.SetField(loader, "_gameMode", GameModes.CLIENT);
        }

        static void BuildClient(ElrenexApiSettings apiSettings)
        {
            ShippedFiles();
            var localization = new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
            var settings = new GameObject("GlobalSettingsManager").AddComponent<GlobalSettingsManager>();
            // the settings assets live in Resources, where UserSettingsIO finds them
            foreach (var field in typeof(GlobalSettingsManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (!typeof(ScriptableObject).IsAssignableFrom(field.FieldType)) continue;
                var asset = ScriptableObject.CreateInstance(field.FieldType);
                asset.name = field.FieldType.Name;
                UnityHost.AddResource("Settings/" + asset.name, asset);
                field.SetValue(settings, asset);
            }
            UnityHost.SetField(settings, "_localizationManager", localization);
            var scope = new GameObject("ClientRootLifetimeScope").AddComponent<ClientRootLifetimeScope>();
            UnityHost.SetField(scope, "_globalSettingsManager", settings);
            var processing = new GameObject("ProcessingManager");
            UnityHost.SetField(scope, "_processingManagerForComponent", processing.AddComponent<ProcessingManagerForComponent>());
            UnityHost.SetField(scope, "_processingManagerForDownload", processing.AddComponent<ProcessingManagerForDownload>());
            // the world's music: its playlist storage with the timeline downloads beside it
            var music = new GameObject("PlaylistDataStorage");
            music.AddComponent<PlaylistTimelineStorage>();
            UnityHost.SetField(scope, "_playlistDataStorage", music.AddComponent<PlaylistDataStorage>());
            var network = ScriptableObject.CreateInstance<ElrenexNetworkConfig>();
            network.ApiHelperConfig.Default_X_unity_token = "client-default-token";
            UnityHost.SetField(scope, "_elrenexNetworkConfig", network);
            // the UI: screens, popups and windows
            var ui = new GameObject("UI");
            UnityHost.SetField(scope, "_screenManager", ui.AddComponent<ScreenManager>());
            UnityHost.SetField(scope, "_popupManager", ui.AddComponent<PopupManager>());
            UnityHost.SetField(scope, "_windowManager", ui.AddComponent<WindowManager>());
            ClientMenuScene.Build(ui.GetComponent<ScreenManager>(), ui.GetComponent<PopupManager>(), ui.GetComponent<WindowManager>());
            UnityHost.SetField(scope, "_apiSettings", apiSettings);
        }

        /// <summary>
        /// What the player build carries: StreamingAssets (the language packs) and the Themes in Resources
        /// (each a JSON file of ThemeData's fields).
        /// </summary>
        static void ShippedFiles()
        {
            string shipped = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            foreach (var file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(Application.streamingAssetsPath, Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Themes"), "*.json"))
            {
                var theme = ScriptableObject.CreateInstance<ThemeData>();
                JsonConvert.PopulateObject(File.ReadAllText(file), theme);
                theme.name = Path.GetFileNameWithoutExtension(file);
                UnityHost.AddResource("Themes/" + theme.name, theme);
            }
        }
    }
}
