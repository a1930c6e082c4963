using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using _App.Features.CLIENT.SETUP_CLIENT.Scripts;
using Elrenex._App.Core.Shared.USER_HOME.Scripts;
using Elrenex._App.Shared.IN_GAME_DATA.Scripts.Environments;
using Elrenex.Core.GameState;
using Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Core.Localization.Runtime;
using Elrenex.Core.Networking.Checker;
using Elrenex.Core.SceneLoader;
using Elrenex.Core.Settings;
using Elrenex.Core.UI.Theme.Runtime.Data;
using Elrenex.Features.Client;
using Elrenex.Features.Client.Runner;
using Elrenex.Features.Client.SceneTransition;
using Elrenex.Features.Client.XR;
using Elrenex.Features.Client.XR.Input;
using Elrenex.Shared.Config.Network;
using Elrenex.Shared.VContainer;
using Fusion;
using Photon.Voice.Unity;
using Photon.Voice.Unity.UtilityScripts;
using RENLELOR.Features.Login;
using TORREBEX.UI.Management;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine;
using UnityStandIn;

namespace Elrenex.Examples.ClientHost
{
    /// <summary>
    /// What the client's scenes hold (scenes are not written, so this builds their objects):
    /// the boot scene's GameModeSceneLoader set to CLIENT, the "1_CLIENT" scene's root scope and components
    /// (kept across scene loads until logout), the loading scene, and the game scene "6_IN_GAME" that a
    /// session runs: the user's home with its trending-world portals.
    /// </summary>
    public static class ClientScenes
    {
        public const string Boot = "0_BOOT";
        public const string Client = ClientSceneLoader.ClientScene;
        public const string Loading = ClientSceneLoader.LoadingScene;
        public const string InGame = "6_IN_GAME";

        /// <summary>Where the client's backend answers; null reads the settings shipped beside the program.</summary>
        public static ElrenexApiSettings ApiSettings;

        public static void Register()
        {
            UnityHost.RegisterScene(Boot, BuildBoot);
            UnityHost.RegisterScene(Client, BuildClient);
            UnityHost.RegisterScene(Loading, () => { });
            UnityHost.RegisterScene(InGame, BuildUserHome);
            LayerNames.Names[8] ??= "Player";
        }

        static void BuildBoot()
        {
            var loader = new GameObject("GameModeSceneLoader").AddComponent<GameModeSceneLoader>();
            UnityHost.SetField(loader, "_gameMode", GameModes.CLIENT);
        }

        static void BuildClient()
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
            network.FusionConfigInfo.LobbyName = "ElrenexLobby";
            UnityHost.SetField(scope, "_elrenexNetworkConfig", network);
            UnityHost.SetField(scope, "_apiSettings", ApiSettings);
            // the session: ClientRunner starts runners from a prefab carrying the input relay and the voice parts;
            // its runners provide this client's input
            var runnerPrefab = UnityHost.Prefab(() =>
            {
                var go = new GameObject("NetworkRunner");
                go.AddComponent<NetworkEvents>();
                go.AddComponent<MicAmplifier>();
                go.AddComponent<Recorder>();
                go.AddComponent<NetworkRunner>().ProvideInput = true;
                return go;
            });
            var client = new GameObject("ClientRunner");
            var clientRunner = client.AddComponent<ClientRunner>();
            UnityHost.SetField(clientRunner, "_runnerPrefab", runnerPrefab.GetComponent<NetworkRunner>());
            var vrActions = ScriptableObject.CreateInstance<InputActionAsset>();
            UnityHost.SetField(clientRunner, "_playerVRInputAction", vrActions);
            client.AddComponent<NetworkConnectivityChecker>();
            UnityHost.SetField(scope, "_clientRunner", clientRunner);
            // the UI: screens, popups and windows, the login screen up first
            var ui = new GameObject("UI");
            UnityHost.SetField(scope, "_screenManager", ui.AddComponent<ScreenManager>());
            UnityHost.SetField(scope, "_popupManager", ui.AddComponent<PopupManager>());
            UnityHost.SetField(scope, "_windowManager", ui.AddComponent<WindowManager>());
            var login = new GameObject(nameof(LoginScreen)).AddComponent<LoginScreen>();
            login.transform.SetParent(ui.transform, false);
            UnityHost.SetField(login, "_btnSignIn", Child(login.gameObject, "SignIn").AddComponent<Button>());
            ClientMenuScene.Build(ui.GetComponent<ScreenManager>(), ui.GetComponent<PopupManager>(), ui.GetComponent<WindowManager>());
            var reticle = new GameObject("ReticleManager").AddComponent<ReticleManager>();
            UnityHost.SetField(scope, "_reticleManager", reticle);
            var inGame = new GameObject("InGameLifeTimeScope").AddComponent<InGameLifeTimeScope>();
            inGame.parent = scope;
            // the player's rig: the main camera (with its fader) and the loading camera; the XR input, a root of its
            // own, reads the headset (the main camera's tracked pose) and both controllers from the player's VR actions
            var rig = new GameObject("HardwareRig");
            var hardware = rig.AddComponent<HardwareComponentReferences>();
            hardware.MainCameraTransform = Child(rig, "MainCamera").AddComponent<Camera>();
            hardware.MainCameraTransform.tag = "MainCamera";
            hardware.MainCameraTransform.gameObject.AddComponent<AdvancedCameraFader>();
            hardware.LoadingCamera = Child(rig, "LoadingCamera").AddComponent<Camera>();
            hardware.LoadingCamera.enabled = false;
            var head = hardware.MainCameraTransform.gameObject.AddComponent<AdvancedTrackedPoseDriver>();
            head.positionInput = new InputActionProperty(vrActions.AddAction("Head/Position"));
            head.rotationInput = new InputActionProperty(vrActions.AddAction("Head/Rotation"));
            var xr = new GameObject("XRInput").AddComponent<XRInput>();
            UnityHost.SetField(xr, "ActionAssets", new List<InputActionAsset> { vrActions });
            xr.LocalHeadTransform = head.transform;
            xr.LeftController = Hand(xr.gameObject, "Left", vrActions);
            xr.RightController = Hand(xr.gameObject, "Right", vrActions);
            foreach (var root in new Component[] { localization, settings, scope, processing.transform, music.transform, client.transform, ui.transform, inGame, rig.transform, xr, reticle })
                root.gameObject.AddComponent<DontDestroyKeeper>();
        }

        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>A controller under the XR input, each of its actions one of the asset's, named "Side/Field".</summary>
        static LocalController Hand(GameObject input, string side, InputActionAsset actions)
        {
            var controller = Child(input, side + "Hand").AddComponent<LocalController>();
            foreach (var field in typeof(LocalController).GetFields())
                if (field.FieldType == typeof(InputActionProperty))
                    field.SetValue(controller, new InputActionProperty(actions.AddAction(side + "/" + field.Name)));
            return controller;
        }

        /// <summary>
        /// The user's home as the game scene holds it: its loader with the portal fetcher, its environment,
        /// three trending-world portals in a row and the player standing back from them.
        /// </summary>
        static void BuildUserHome()
        {
            var home = new GameObject("UserHome").AddComponent<UserHomeLoader>();
            new GameObject("PortalFetcher").AddComponent<UserHomeWorldPortalFetcher>().transform.SetParent(home.transform, false);
            UnityHost.SetField(new GameObject("Environment").AddComponent<EnvironmentManager>(), "_isUserHome", true);
            for (int i = 0; i < 3; i++)
                new GameObject($"Elrenex_BFX_Portal_{i + 1}").transform.position = new Vector3(4f * i, 0f, 10f);
            var player = new GameObject("Player") { layer = LayerMask.NameToLayer("Player") };
            player.AddComponent<SphereCollider>().radius = 0.4f;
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
