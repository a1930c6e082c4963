/*
 * Holds base light intensity and range, plus final values that multiply in every contribution
 * registered under each field's name. The setters clamp negative values to zero and call
 * ApplySettings. OnSettingsChangedHandler then recomputes both final values and raises both
 * events.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Elrenex.Core.Settings.Light
{
    /// <summary>
    /// Light intensity and range; each registered factor multiplies its field into the final value.
    /// </summary>
    [Serializable]
    [CreateAssetMenu(fileName = "GlobalLightSettings", menuName = "TORREBEX_GLOBAL_SETTINGS/Light")]
    public class LightSettings : BaseSettings<LightSettings>
    {
        [SerializeField] private float _intensity = 1f;
        [SerializeField] private float _range = 10f;
        /// <summary>
        /// The cached results stay at these defaults until the handler first runs.
        /// </summary>
        private float _finalIntensity = 1f;
        private float _finalRange = 10f;

        public event Action<float> OnFinalIntensityUpdated;
        public event Action<float> OnFinalRangeUpdated;

        public float Intensity
        {
            get => _intensity;
            set
            {
                // A value of -2 is stored as 0.
                _intensity = Mathf.Max(0f, value);
                ApplySettings(this);
            }
        }

        public float Range
        {
            get => _range;
            set
            {
                _range = Mathf.Max(0f, value);
                ApplySettings(this);
            }
        }

        public float FinalIntensity => _finalIntensity;
        public float FinalRange => _finalRange;

        protected override void OnSettingsChangedHandler()
        {
            // Contributions are looked up by the property name "Intensity". Base 2 with
            // contributions 0.5 and 3 gives 2 × 0.5 × 3 = 3. With no contributions, the base is
            // returned unchanged.
            _finalIntensity = GetContributions<float>(nameof(Intensity)).Aggregate(_intensity, (v, f) => v * f);
            _finalRange = GetContributions<float>(nameof(Range)).Aggregate(_range, (v, f) => v * f);
            // Both events fire on every recompute, even when only one value changed.
            OnFinalIntensityUpdated?.Invoke(_finalIntensity);
            OnFinalRangeUpdated?.Invoke(_finalRange);
        }
    }
}
