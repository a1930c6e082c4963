/*
 * Holds accessibility preferences as a ScriptableObject asset. There are five haptic channels,
 * each with an on/off flag and a 0–1 intensity, plus screen brightness, bloom and text size stored
 * as 0–1 slider values. Each public setter stores its value, clamping the floats first, and then
 * calls the inherited ApplySettings with this instance, which raises OnSettingsChanged for
 * subscribers. Read-only properties turn the raw slider values into the scales consumers use, and
 * Reset writes every field back to its initializer value.
 */
using Elrenex.Core.Settings;
using UnityEngine;

namespace Elrenex.Core.Settings
{
    [System.Serializable]
    [CreateAssetMenu(
        fileName = "GlobalAccessibilitySettings",
        menuName = "TORREBEX_GLOBAL_SETTINGS/Accessibility"
        )]
    public class AccessibilitySettings : BaseSettings<AccessibilitySettings>
    {
        /// <summary>
        /// Each haptic channel is a pair of fields: an enable flag and an intensity. The Range
        /// attribute only limits the Inspector slider, so code that writes through the properties
        /// relies on the setters' clamping instead.
        /// </summary>
        [Header("Haptic Feedback Settings")]
        [SerializeField]
        private bool _uiHapticEnabled = true;

        [Range(0f, 1f)]
        [SerializeField]
        private float _uiHapticIntensity = 0.5f;

        [SerializeField]
        private bool _gameEventsHapticEnabled = true;

        [Range(0f, 1f)]
        [SerializeField]
        private float _gameEventsHapticIntensity = 0.5f;

        [SerializeField]
        private bool _avatarInteractionHapticEnabled = true;

        [Range(0f, 1f)]
        [SerializeField]
        private float _avatarInteractionHapticIntensity = 0.5f;

        [SerializeField]
        private bool _interactionsHapticEnabled = true;

        [Range(0f, 1f)]
        [SerializeField]
        private float _interactionsHapticIntensity = 0.5f;

        [SerializeField]
        private bool _notificationHapticEnabled = true;

        [Range(0f, 1f)]
        [SerializeField]
        private float _notificationHapticIntensity = 0.5f;

        // HAPTIC FEEDBACK PROPERTIES
        public bool UIHapticEnabled
        {
            get => _uiHapticEnabled;
            set
            {
                _uiHapticEnabled = value;
                // Passing this as the source makes the inherited field copy a self-assignment.
                // What actually happens is that OnSettingsChangedHandler runs and then
                // OnSettingsChanged fires, so every setter in this class notifies listeners on
                // each assignment, even when the value is unchanged.
                ApplySettings(this);
            }
        }

        public float UIHapticIntensity
        {
            get => _uiHapticIntensity;
            set
            {
                // Mathf.Clamp keeps the stored intensity inside 0–1, so setting 1.3 stores 1 and
                // setting -0.2 stores 0, matching the Inspector range.
                _uiHapticIntensity = Mathf.Clamp(value, 0f, 1f);
                ApplySettings(this);
            }
        }

        public bool GameEventsHapticEnabled
        {
            get => _gameEventsHapticEnabled;
            set
            {
                _gameEventsHapticEnabled = value;
                ApplySettings(this);
            }
        }

        public float GameEventsHapticIntensity
        {
            get => _gameEventsHapticIntensity;
            set
            {
                _gameEventsHapticIntensity = Mathf.Clamp(value, 0f, 1f);
                ApplySettings(this);
            }
        }

        public bool AvatarInteractionHapticEnabled
        {
            get => _avatarInteractionHapticEnabled;
            set
            {
                _avatarInteractionHapticEnabled = value;
                ApplySettings(this);
            }
        }

        public float AvatarInteractionHapticIntensity
        {
            get => _avatarInteractionHapticIntensity;
            set
            {
                _avatarInteractionHapticIntensity = Mathf.Clamp(value, 0f, 1f);
                ApplySettings(this);
            }
        }

        public bool InteractionsHapticEnabled
        {
            get => _interactionsHapticEnabled;
            set
            {
                _interactionsHapticEnabled = value;
                ApplySettings(this);
            }
        }

        public float InteractionsHapticIntensity
        {
            get => _interactionsHapticIntensity;
            set
            {
                _interactionsHapticIntensity = Mathf.Clamp(value, 0f, 1f);
                ApplySettings(this);
            }
        }

        public bool NotificationHapticEnabled
        {
            get => _notificationHapticEnabled;
            set
            {
                _notificationHapticEnabled = value;
                ApplySettings(this);
            }
        }

        public float NotificationHapticIntensity
        {
            get => _notificationHapticIntensity;
            set
            {
                _notificationHapticIntensity = Mathf.Clamp(value, 0f, 1f);
                ApplySettings(this);
            }
        }

        /// <summary>
        /// Display values are normalized slider positions in 0–1. The derived properties below map
        /// them to the ranges actually applied.
        /// </summary>
        [Header("Display Settings")]
        [Range(0f, 1f)]
        [SerializeField]
        private float _screenBrightness = 0.5714f;

        [Range(0f, 1f)]
        [SerializeField]
        private float _bloomIntensity = 0.3333f;

        [Range(0f, 1f)]
        [SerializeField]
        private float _textSize = 0.5f;

        public float ScreenBrightness
        {
            get => _screenBrightness;
            set
            {
                _screenBrightness = Mathf.Clamp(value, 0f, 1f); ApplySettings(this);
            }
        }

        /// <summary>
        /// Mathf.Lerp maps the 0–1 slider onto 0.3–1.0. A value of 0 gives 0.3, 0.5 gives 0.65 and
        /// 1 gives 1.0, so brightness never drops below 0.3.
        /// </summary>
        public float ScreenBrightnessPercentage
        {
            get => Mathf.Lerp(0.3f, 1.0f, ScreenBrightness);
        }

        public float BloomIntensity
        {
            get => _bloomIntensity;
            set
            {
                _bloomIntensity = Mathf.Clamp(value, 0f, 1f);
                ApplySettings(this);
            }
        }

        /// <summary>
        /// Maps the 0–1 slider onto 0–1.5. For example, 0.5 gives 0.75 and 1 gives 1.5.
        /// </summary>
        public float BloomIntensityValue
        {
            get => Mathf.Lerp(0f, 1.5f, BloomIntensity);
        }

        public float TextSize
        {
            get => _textSize;
            set
            {
                _textSize = Mathf.Clamp(value, 0f, 1f);
                ApplySettings(this);
            }
        }

        /// <summary>
        /// Picks a scale from uneven slider bands, checked in order: up to 0.25 gives 0.5, up to
        /// 0.5 gives 0.75, up to 0.75 gives 1.0, up to 0.875 gives 1.25, and anything above gives
        /// 1.5. The default 0.5 therefore yields 0.75, 0.6 yields 1.0 and 0.9 yields 1.5.
        /// </summary>
        public float TextSizeScale
        {
            get
            {
                // Maps slider values to scale factors
                if (_textSize <= 0.25f) return 0.5f;    // Smallest
                if (_textSize <= 0.50f) return 0.75f;   // Small
                if (_textSize <= 0.75f) return 1.0f;    // Normal
                if (_textSize <= 0.875f) return 1.25f;  // Large
                return 1.5f;                            // Largest
            }
        }

        /// <summary>
        /// Writes the backing fields directly instead of going through the setters. ApplySettings
        /// is therefore not called, and subscribers get no OnSettingsChanged from this method. The
        /// values match the field initializers, so changing a default means editing both places.
        /// </summary>
        public void Reset()
        {
            _uiHapticEnabled = true;
            _uiHapticIntensity = 0.5f;
            _gameEventsHapticEnabled = true;
            _gameEventsHapticIntensity = 0.5f;
            _avatarInteractionHapticEnabled = true;
            _avatarInteractionHapticIntensity = 0.5f;
            _interactionsHapticEnabled = true;
            _interactionsHapticIntensity = 0.5f;
            _notificationHapticEnabled = true;
            _notificationHapticIntensity = 0.5f;

            _screenBrightness = 0.5714f;
            _bloomIntensity = 0.3333f;
            _textSize = 0.5f;
        }
    }
}
