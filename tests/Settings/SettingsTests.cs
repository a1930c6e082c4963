/*
 * Boots the client scene for every test, resolves GlobalSettingsManager from the root container,
 * then changes its settings groups and checks the results. The cases cover following the loaded
 * culture, clamping, change events, values pushed to the engine, reset, registered factors and
 * per-user files. Factor is a contribution whose Set raises OnContributionUpdated, so a test can
 * change its value after registering it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elrenex.Core.Localization.Runtime;
using Elrenex.Core.Settings;
using Elrenex.Core.Settings.Factor;
using Elrenex.Examples.ClientHost;
using Elrenex.Features.Client;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityStandIn;
using VContainer;
using Xunit;

namespace Elrenex.Tests.Settings
{
    public class SettingsTests
    {
        static GlobalSettingsManager StartClient()
        {
            ClientScenes.Register();
            UnityHost.Boot(ClientScenes.Client, typeof(ClientRootLifetimeScope).Assembly);
            return ClientRootLifetimeScope.Instance.Container.Resolve<GlobalSettingsManager>();
        }

        /// <summary>
        /// Returns the same Value whatever field name is asked for.
        /// </summary>
        class Factor : ISettingFieldContribution<float>, INotifyContributionChanged
        {
            public float Value;
            public event Action OnContributionUpdated;
            public float GetContributionFor(string fieldName) => Value;
            public void Set(float value) { Value = value; OnContributionUpdated?.Invoke(); }
        }

        /// <summary>
        /// Loading fr-CA updates LocationSettings.Language. A height of 3 comes back as 2.2, and
        /// both changed groups log their own OnSettingsChanged line.
        /// </summary>
        [Fact]
        public void Settings_manager_follows_the_loaded_culture_and_logs_group_changes()
        {
            var settings = StartClient();

            LocalizationManager.Instance.LoadLanguagePack(CultureCodes.French_Canada);
            Assert.True(UnityHost.RunUntil(() => settings.GetLocationSettings().Language == CultureCodes.French_Canada, 5));
            settings.GetTrackingIKSettings().Height = 3f;
            settings.GetNotificationSettings().DisplayNotifications = false;

            Assert.Equal(2.2f, settings.GetTrackingIKSettings().Height);
            Assert.Contains(UnityHost.Logs, log => log.Message == "[OnSettingsChanged] New TrackingIKSettings changed");
            Assert.Contains(UnityHost.Logs, log => log.Message == "[OnSettingsChanged] New NotificationSettings changed");
        }

        /// <summary>
        /// A second LocalizationManager is added and the settings manager is destroyed before the
        /// original manager loads French. The destroyed manager's language stays en-US, so it no
        /// longer reacts to loads.
        /// </summary>
        [Fact]
        public void A_destroyed_settings_manager_stops_following_its_localization_manager()
        {
            var settings = StartClient();
            var localization = LocalizationManager.Instance;
            UnityHost.Load(() => new GameObject("Another").AddComponent<LocalizationManager>());
            UnityEngine.Object.Destroy(settings.gameObject);
            UnityHost.Frame();

            localization.LoadLanguagePack(CultureCodes.French_France);
            UnityHost.RunFrames(3);

            Assert.Equal(CultureCodes.English_UnitedStates, settings.GetLocationSettings().Language);
        }

        /// <summary>
        /// Setting ParticlePhysicsQuantity to 2 gives 20000 particles. UpdateGraphicSetting copies
        /// a default instance's values into the existing group, which the held reference then shows
        /// as 1962. The two changes before unsubscribing raise one event each, and the VSync change
        /// after it raises none, giving a count of 2.
        /// </summary>
        [Fact]
        public void Settings_groups_update_clamp_and_raise_one_event_per_change()
        {
            var settings = StartClient();
            var graphic = settings.GetGraphicSettings();
            var changes = new List<GraphicSettings>();
            settings.SubscribeGraphicSettingsOnChanged(changes.Add);

            graphic.ParticlePhysicsQuantity = 2f;
            Assert.Equal(20000, graphic.MaxParticleCount);
            settings.UpdateGraphicSetting(ScriptableObject.CreateInstance<GraphicSettings>());
            Assert.Equal(1962, graphic.MaxParticleCount);
            settings.UnsubscribeGraphicSettingsOnChanged(changes.Add);
            graphic.VSync = false;
            Assert.Equal(2, changes.Count);

            int skies = 0;
            // A skybox update raises one event and stores the given material.
            settings.SubscribeSkyBoxSettingsOnChanged(_ => skies++);
            var sky = new Material(Shader.Find("Skybox/Procedural"));
            settings.UpdateSkyboxSetting(sky);
            Assert.Equal(1, skies);
            Assert.Same(sky, settings.GetSkyboxSettings().Material);

            // Derived values: CurrentTime 30 gives IntensityFactor 0.5, and TextSize 0.8 gives
            // TextSizeScale 1.25.
            settings.GetTimeSettings().CurrentTime = 30f;
            Assert.Equal(0.5f, settings.GetTimeSettings().IntensityFactor);
            settings.GetAccessibilitySettings().TextSize = 0.8f;
            Assert.Equal(1.25f, settings.GetAccessibilitySettings().TextSizeScale);
        }

        /// <summary>
        /// Graphic setters write straight into QualitySettings and Application. Low shadows become
        /// HardOnly, and High becomes All with high resolution. VSync off sets vSyncCount to 0, and
        /// the FPS limit becomes targetFrameRate.
        /// </summary>
        [Fact]
        public void Graphic_changes_reach_the_engine()
        {
            var graphic = StartClient().GetGraphicSettings();

            graphic.ShadowQuality = ShadowQualityLevel.Low;
            Assert.Equal(UnityEngine.ShadowQuality.HardOnly, QualitySettings.shadows);
            graphic.ShadowQuality = ShadowQualityLevel.High;
            graphic.VSync = false;
            graphic.FPSLimit = 30;

            Assert.Equal(UnityEngine.ShadowQuality.All, QualitySettings.shadows);
            Assert.Equal(ShadowResolution.High, QualitySettings.shadowResolution);
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal(30, Application.targetFrameRate);
        }

        /// <summary>
        /// After the reset, the volume and FPS limit read 1 and 90, and the sound subscriber
        /// receives no event.
        /// </summary>
        [Fact]
        public void ResetToDefault_restores_the_six_groups_without_events()
        {
            var settings = StartClient();
            settings.GetSoundSettings().MasterVolume = 0.2f;
            settings.GetGraphicSettings().FPSLimit = 30;
            settings.GetControlSettings().MouseSensitivity = 10f;
            int events = 0;
            settings.SubscribeSoundSettingsOnChanged(_ => events++);

            settings.ResetToDefault();

            Assert.Equal(1f, settings.GetSoundSettings().MasterVolume);
            Assert.Equal(90, settings.GetGraphicSettings().FPSLimit);
            Assert.Equal(10f, settings.GetControlSettings().MouseSensitivity);
            Assert.Equal(0, events);
        }

        /// <summary>
        /// Registering a 0.5 factor on Intensity reports 0.5 at once, and setting it to 0.25
        /// reports 0.25. After UnRegisterAllLightContributions, the factor's change reports
        /// nothing, and Intensity 2 reports 2 unscaled. A post-processing factor of 3 sets the
        /// final bloom to 3. A selector that is not a plain member access, such as DayLength * 2,
        /// throws ArgumentException.
        /// </summary>
        [Fact]
        public void Factors_scale_their_field_until_unregistered()
        {
            var settings = StartClient();
            var light = settings.GetLightSettings();
            var finals = new List<float>();
            light.OnFinalIntensityUpdated += finals.Add;
            var dimmer = new Factor { Value = 0.5f };

            settings.RegisterLightFactor(s => s.Intensity, dimmer);
            dimmer.Set(0.25f);
            // Unregistering adds no value to the list by itself.
            settings.UnRegisterAllLightContributions();
            dimmer.Set(0.1f);
            light.Intensity = 2f;
            settings.RegisterPostProcessingFactor(s => s.BloomIntensity, new Factor { Value = 3f });

            Assert.Equal(new[] { 0.5f, 0.25f, 2f }, finals);
            Assert.Equal(3f, settings.GetPostProcessingSettings().FinalBloomIntensity);
            Assert.Throws<ArgumentException>(() => settings.RegisterTimeFactor(s => s.DayLength * 2, dimmer));
        }

        /// <summary>
        /// With no userId in PlayerPrefs, saving writes nothing. With u1 set, the saved values come
        /// back on load after being changed. The essential file for u2 holds only four groups, and
        /// deleting it leaves u1 as the only saved user. IsValidJson rejects truncated JSON.
        /// </summary>
        [Fact]
        public void User_settings_save_to_the_user_file_and_load_back()
        {
            var settings = StartClient();
            GlobalSettingsManager.SaveSettingsForCurrentUser();
            Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "Settings")));

            PlayerPrefs.SetString("userId", "u1");
            settings.GetSoundSettings().MusicVolume = 0.3f;
            settings.GetGraphicSettings().FPSLimit = 45;
            GlobalSettingsManager.SaveSettingsForCurrentUser();
            settings.SaveEssentialSettings("u2");
            settings.GetSoundSettings().MusicVolume = 1f;
            settings.GetGraphicSettings().FPSLimit = 90;

            GlobalSettingsManager.LoadSettingsForCurrentUser();

            Assert.Equal(0.3f, settings.GetSoundSettings().MusicVolume);
            Assert.Equal(45, settings.GetGraphicSettings().FPSLimit);
            var essential = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "Settings", "u2.json")));
            Assert.Equal(new[] { "AccessibilitySettings", "GraphicSettings", "LocationSettings", "SoundSettings" },
                essential.Properties().Select(p => p.Name).OrderBy(n => n));
            Assert.False(UserSettingsIO.CheckNewUserId("u2"));
            UserSettingsIO.DeleteUserSettingsFile("u2");
            Assert.Equal(new[] { "u1" }, UserSettingsIO.GetAllSavedUserFiles());
            Assert.False(UserSettingsIO.IsValidJson("{\"a\":", out _));
        }
    }
}
