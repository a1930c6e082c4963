/*
 * Acts as a scene component that holds references to the shared settings assets and exposes them
 * to the rest of the game. Getters hand out the referenced assets themselves. The Update methods
 * copy a supplied instance into the held asset through ApplySettings, which notifies subscribers,
 * and the Subscribe methods forward listeners to each asset's change event. Awake attaches logging
 * handlers to three assets and listens for localization loads to set the language. Save and load
 * calls go through UserSettingsIO, and quitting the application saves the settings of the user id
 * stored in PlayerPrefs.
 */
using Elrenex._App.Core.Settings.PostProcessing;
using Elrenex.Core.Localization.Runtime;
using Elrenex.Core.Settings.Avatar;
using Elrenex.Core.Settings.Factor;
using Elrenex.Core.Settings.Fog;
using Elrenex.Core.Settings.Light;
using Elrenex.Core.Settings.Skybox;
using Elrenex.Core.Settings.Sound;
using Elrenex.Core.Settings.Time;
using System; 
using System.Collections.Generic;
using System.Linq.Expressions;
using UnityEngine;

namespace Elrenex.Core.Settings
{
    public class GlobalSettingsManager : MonoBehaviour
    {
        /// <summary>
        /// Each field references a settings asset assigned in the Inspector. Every method below
        /// dereferences these fields without a null check, so an unassigned slot throws when the
        /// matching method is used.
        /// </summary>
        [SerializeField]
        private LightSettings _lightSettings;
        [SerializeField]
        private SoundSettings _soundSettings;
        [SerializeField]
        private SkyboxSettings _skyboxSettings;
        [SerializeField]
        private FogSettings _frogSettings;
        [SerializeField]
        private TimeSettings _timeSettings;
        [SerializeField]
        private PostProcessingSettings _postProcessingSettings;
        [SerializeField]
        private AvatarSettings _avatarSettings;
        [SerializeField]
        private GraphicSettings _graphicSettings;
        [SerializeField]
        private EnvironmentSettings _environmentSettings;
        [SerializeField]
        private ControlSettings _controlSettings;
        [SerializeField]
        private TrackingIKSettings _trackingIKSettings;
        [SerializeField]
        private AccessibilitySettings _accessibilitySettings;
        [SerializeField]
        private NotificationSettings _notificationSettings;
        [SerializeField]
        private LocationSettings _locationSettings;
        [SerializeField]
        private LocalizationManager _localizationManager;

        #region Sound Settings
        /// <summary>
        /// Returns the referenced asset itself rather than a copy, so changes made through it are
        /// seen by every holder of that asset.
        /// </summary>
        public SoundSettings GetSoundSettings()
        {
            return _soundSettings;
        }
        #endregion

        #region Time setting part
        public TimeSettings GetTimeSettings()
        {
            return _timeSettings;
        }
        #endregion

        #region User Settings part
        public AvatarSettings GetAvatarSettings()
        {
            return _avatarSettings;
        }

        public GraphicSettings GetGraphicSettings()
        {
            return _graphicSettings;
        }

        public EnvironmentSettings GetEnvironmentSettings()
        {
            return _environmentSettings;
        }

        public ControlSettings GetControlSettings()
        {
            return _controlSettings;
        }
        #endregion

        #region Skybox Settings 
        public SkyboxSettings GetSkyboxSettings()
        {
            return _skyboxSettings;
        }
        #endregion

        #region PostProcessing Setting
        public PostProcessingSettings GetPostProcessingSettings()
        {
            return _postProcessingSettings;
        }
        #endregion

        #region Frog Setting
        public FogSettings GetFrogSettings()
        {
            return _frogSettings;
        }


        #endregion

        #region Light Setting
        public LightSettings GetLightSettings()
        {
            return _lightSettings;
        }
        #endregion

        #region Tracking IK Settings

        public TrackingIKSettings GetTrackingIKSettings()
        {
            return _trackingIKSettings;
        }

        private void SetupTrackingIKSettings()
        {
            // Adds a handler that only logs a warning whenever the tracking IK settings raise
            // their change event.
            this._trackingIKSettings.Subscribe(OnTrackingIKSettingsChanged);
        }

        private void OnTrackingIKSettingsChanged(TrackingIKSettings settings)
        {
            Debug.LogWarning("[OnSettingsChanged] New TrackingIKSettings changed");
        }
        #endregion

        #region Accessibility Settings

        public AccessibilitySettings GetAccessibilitySettings()
        {
            return _accessibilitySettings;
        }

        private void SetupAccessibilitySettings()
        {
            this._accessibilitySettings.Subscribe(OnAccessibilitySettingsChanged);
        }

        private void OnAccessibilitySettingsChanged(AccessibilitySettings settings)
        {
            Debug.LogWarning("[OnSettingsChanged] New AccessibilitySettings changed");
        }
        #endregion

        #region Notification Settings

        public NotificationSettings GetNotificationSettings()
        {
            return _notificationSettings;
        }

        private void SetupNotificationSettings()
        {
            this._notificationSettings.Subscribe(OnNotificationSettingsChanged);
        }

        private void OnNotificationSettingsChanged(NotificationSettings settings)
        {
            Debug.LogWarning("[OnSettingsChanged] New NotificationSettings changed");
        }

        #endregion

        #region Location Settings
        public LocationSettings GetLocationSettings()
        {
            return _locationSettings;
        }

        /// <summary>
        /// Forwards to the asset's event. Unsubscribing needs the same delegate instance, or the -=
        /// removes nothing.
        /// </summary>
        public void SubscribeLocationSettingsOnChanged(Action<LocationSettings> onLocationSettingsChanged)
        {
            _locationSettings.Subscribe(onLocationSettingsChanged);
        }

        public void UnsubscribeLocationSettingsOnChanged(Action<LocationSettings> onLocationSettingsChanged)
        {
            _locationSettings.Unsubscribe(onLocationSettingsChanged);
        }

        #endregion


        /// <summary>
        /// Expects _trackingIKSettings, _accessibilitySettings, _notificationSettings and
        /// _localizationManager to be assigned in the Inspector.
        /// </summary>
        private void Awake()
        {
            // These subscriptions run on every Awake and are not removed in OnDestroy. Only the
            // localization handler is detached there.
            SetupTrackingIKSettings();
            SetupAccessibilitySettings();
            SetupNotificationSettings();

            // This handler is paired with the removal in OnDestroy, so the localization manager
            // stops calling into this component once it is destroyed.
            _localizationManager.OnLocalizationLoaded += OnListenerLocalizationLoaded;
        }

        #region Reset
        /// <summary>
        /// The ContextMenu attribute lets this run from the Inspector. Only the sound, tracking IK,
        /// accessibility, control, graphic and notification assets are reset, and the rest keep
        /// their current values.
        /// </summary>
        [ContextMenu(nameof(ResetToDefault))]
        public void ResetToDefault()
        {
            _soundSettings.Reset();
            _trackingIKSettings.Reset();
            _accessibilitySettings.Reset();
            _controlSettings.Reset();
            _graphicSettings.Reset();
            _notificationSettings.Reset();
        }
        #endregion

        /// <summary>
        /// Converts the loaded culture to a CultureCodes value through CultureHelper and stores it
        /// as the location settings language.
        /// </summary>
        private void OnListenerLocalizationLoaded(System.Globalization.CultureInfo cultureInfo)
        {
            CultureCodes cultureCode = CultureHelper.GetCultureCode(cultureInfo);
            _locationSettings.Language = cultureCode;
        }

        #region light setting methods
        /// <summary>
        /// Copies every field of the supplied instance into the held asset and then notifies its
        /// subscribers. A null argument returns without copying or notifying.
        /// </summary>
        public void UpdateLightSetting(LightSettings lightSettings)
        {
            _lightSettings.ApplySettings(lightSettings);
        }

        public void SubscribeLightSettingsOnChanged(Action<LightSettings> onLightSettingChanged)
        {
            _lightSettings.Subscribe(onLightSettingChanged);
        }

        public void UnsubscribeLightSettingsOnChanged(Action<LightSettings> onLightSettingChanged)
        { 
            _lightSettings.Unsubscribe(onLightSettingChanged);
        }
        #endregion


        #region Graphic setting methods
        public void UpdateGraphicSetting(GraphicSettings graphicSettings)
        {
            _graphicSettings.ApplySettings(graphicSettings);
        }

        public void SubscribeGraphicSettingsOnChanged(Action<GraphicSettings> onGraphicSettingChanged)
        {
            _graphicSettings.Subscribe(onGraphicSettingChanged);
        }

        public void UnsubscribeGraphicSettingsOnChanged(Action<GraphicSettings> onGraphicSettingChanged)
        {
            _graphicSettings.Unsubscribe(onGraphicSettingChanged);
        }
        #endregion

        #region Sound setting methods
        public void SubscribeSoundSettingsOnChanged(Action<SoundSettings> onSoundSettingChanged)
        {
            _soundSettings.Subscribe(onSoundSettingChanged);
        }

        public void UnSubscribeSoundSettingsOnChanged(Action<SoundSettings> onSoundSettingChanged)
        {
            _soundSettings.Unsubscribe(onSoundSettingChanged);
        }

        /// <summary>
        /// Logs first, then copies the supplied fields into the held sound asset, which notifies
        /// its subscribers.
        /// </summary>
        public void UpdateSoundSetting(SoundSettings soundSettings)
        {
            Debug.Log("[UpdateSoundSetting] Updating sound settings");
            _soundSettings.ApplySettings(soundSettings);
        }
        #endregion

        #region Skybox setting methods
        public void SubscribeSkyBoxSettingsOnChanged(Action<SkyboxSettings> onSkyBoxSettingChanged)
        {
            _skyboxSettings.Subscribe(onSkyBoxSettingChanged);
        }

        public void UnsubscribeSkyBoxSettingsOnChanged(Action<SkyboxSettings> onSkyBoxSettingChanged)
        { 
            _skyboxSettings.Unsubscribe(onSkyBoxSettingChanged); 
        }


        /// <summary>
        /// Only the material is replaced, and the parameterless ApplySettings is then called just
        /// to raise the change event for skybox subscribers.
        /// </summary>
        public void UpdateSkyboxSetting(Material material)
        {
            _skyboxSettings.Material = material;
            _skyboxSettings.ApplySettings();
        }
        #endregion

        #region Fog setting methods
        public void UpdateFogSetting(FogSettings fogSettings)
        {
            _frogSettings.ApplySettings(fogSettings);
        }

        public void SubscribeFogSettingsOnChanged(Action<FogSettings> onFogSettingChanged)
        {
            _frogSettings.Subscribe(onFogSettingChanged);
        }

        public void UnsubscribeFogSettingsOnChanged(Action<FogSettings> onFogSettingChanged)
        {
            _frogSettings.Unsubscribe(onFogSettingChanged);
        }

        #endregion

        #region PostProcessing methods

        public void SubscribePostProcessingOnChanged(Action<PostProcessingSettings> PostProcessingSettingChanged)
        {
            _postProcessingSettings.Subscribe(PostProcessingSettingChanged);
        }

        public void UnsubscribePostProcessingOnChanged(Action<PostProcessingSettings> PostProcessingSettingChanged)
        {
            _postProcessingSettings.Unsubscribe(PostProcessingSettingChanged);
        }

        public void UpdatePostProcessingSetting(PostProcessingSettings newSettings)
        {
            _postProcessingSettings.ApplySettings(newSettings);
        }
        #endregion

        #region Time Settings methods
        public void SubscribeTimeOnChanged(Action<TimeSettings> TimeSettingsChanged)
        {
            _timeSettings.Subscribe(TimeSettingsChanged);
        }

        public void UnsubscribeTimeOnChanged(Action<TimeSettings> TimeSettingsChanged)
        {
            _timeSettings.Unsubscribe(TimeSettingsChanged);
        }

        public void UpdateTimeSettings(TimeSettings newSettings)
        {
            _timeSettings.ApplySettings(newSettings);
        }
        #endregion

        #region Light Factor
        /// <summary>
        /// The selector must be a plain member access such as s =&gt; s.SomeField, otherwise
        /// BaseSettings throws ArgumentException. The member name becomes the key under which the
        /// contribution is stored, and subscribers are notified immediately.
        /// </summary>
        public void RegisterLightFactor<T>(Expression<Func<LightSettings, T>> fieldSelector, ISettingFieldContribution<T> contributor)
        {
            _lightSettings.RegisterContribution(fieldSelector, contributor);
        }
        #endregion

        #region PostProcessing Factor
        public void RegisterPostProcessingFactor<T>(Expression<Func<PostProcessingSettings, T>> fieldSelector, ISettingFieldContribution<T> contributor)
        {
            _postProcessingSettings.RegisterContribution(fieldSelector, contributor);
        }
        #endregion

        #region Time Factor
        public void RegisterTimeFactor<T>(Expression<Func<TimeSettings, T>> fieldSelector, ISettingFieldContribution<T> contributor)
        {
            _timeSettings.RegisterContribution(fieldSelector, contributor);
        }
        #endregion
      
        /// <summary>
        /// Unhooks every light contributor's update event and empties the registry. Time
        /// contributions have no matching method here.
        /// </summary>
        public void UnRegisterAllLightContributions()
        {
            _lightSettings.UnregisterAllContribution();
        }

        public void UnRegisterAllPostProcessingContributions()
        {
            _postProcessingSettings.UnregisterAllContribution();
        }

        #region Save/Load methods
        /// <summary>
        /// Only these four assets are passed on. The order in the list is the order handed to
        /// UserSettingsIO.
        /// </summary>
        public void SaveEssentialSettings(string userId)
        {
            var settingsList = new List<ScriptableObject>
            {
                this._locationSettings,
                this._accessibilitySettings,
                this._soundSettings,
                this._graphicSettings
            };

            SaveSettings(userId, settingsList);
        }

        /// <summary>
        /// Reads the user id from PlayerPrefs. A missing key falls back to an empty string, in
        /// which case nothing is saved and nothing is logged. Because the method is static, it does
        /// not use this component's asset references.
        /// </summary>
        public static void SaveSettingsForCurrentUser()
        {
            string userId = PlayerPrefs.GetString("userId", string.Empty);
            if (!string.IsNullOrEmpty(userId))
            {
                Debug.LogWarning($"[GlobalSettingsManager] Saved settings for user {userId}");
                UserSettingsIO.SaveSettings(userId);
            }
        }

        /// <summary>
        /// Uses the same PlayerPrefs lookup as saving, and loads nothing when no user id is stored.
        /// </summary>
        public static void LoadSettingsForCurrentUser()
        {
            string userId = PlayerPrefs.GetString("userId", string.Empty);
            if (!string.IsNullOrEmpty(userId))
            {
                Debug.LogWarning($"[GlobalSettingsManager] Loaded settings for user {userId}");
                UserSettingsIO.LoadSettings(userId);
            }
        }

        /// <summary>
        /// Passes the caller's list straight through to UserSettingsIO.SaveSettingsForConfigs
        /// without checking the user id.
        /// </summary>
        public void SaveSettings(string userId, List<ScriptableObject> settings)
        {
            UserSettingsIO.SaveSettingsForConfigs(userId, settings);
        }

        /// <summary>
        /// Unlike LoadSettingsForCurrentUser, this overload performs no empty-id check and forwards
        /// any id directly.
        /// </summary>
        public void LoadSettings(string userId)
        {
            UserSettingsIO.LoadSettings(userId);
        }
        #endregion

        /// <summary>
        /// Detaches the localization handler from the serialized _localizationManager when this
        /// manager is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            _localizationManager.OnLocalizationLoaded -= OnListenerLocalizationLoaded;
        }

        /// <summary>
        /// Saves the current user's settings when the application quits, following the PlayerPrefs
        /// rule of SaveSettingsForCurrentUser.
        /// </summary>
        private void OnApplicationQuit()
        {
            SaveSettingsForCurrentUser();
        }
    }
}
