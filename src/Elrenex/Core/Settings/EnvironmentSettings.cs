using Elrenex.Core.Settings;
using System;
using UnityEngine;

namespace Elrenex.Core.Settings
{
    /// <summary>
    /// Settings asset for fog density and weather effects. Setters store the value and call
    /// ApplySettings(this) to notify subscribers.
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(
    fileName = "GlobalEnvironmentSettings",
    menuName = "TORREBEX_GLOBAL_SETTINGS/Environment"
    )]
    public class EnvironmentSettings : BaseSettings<EnvironmentSettings>
    {
        [Header("Fog Settings")]
        [Range(0f, 1f)]
        [SerializeField]
        private float _fogDensity = 0.5f; // Global fog density

        [Header("Effect Settings")]
        [SerializeField]
        private bool _useEffect = true;

        [SerializeField]
        private EffectIntensityLevel _intensity = EffectIntensityLevel.Medium;

        public float FogDensity
        {
            get => _fogDensity;
            set 
            { 
                // Clamps to 0 to 1, matching the Inspector range.
                _fogDensity = Mathf.Clamp(value, 0, 1);
                ApplySettings(this);
            }
        }

        public bool UseEffect
        {
            get => _useEffect;
            set
            {
                _useEffect = value;
                ApplySettings(this);
            }
        }

        public EffectIntensityLevel Intensity
        {
            get => _intensity;
            set
            {
                _intensity = value;
                ApplySettings(this);
            }
        }

        /// <summary>
        /// Translates the intensity level into a string level per effect. Low turns rain and
        /// particles off and keeps snow at "Simple". Medium and High use their own name for all
        /// three, and any other enum value falls back to Medium. The default level Medium gives
        /// ("Medium", "Medium", "Medium").
        /// </summary>
        public (string RainIntensity,string SnowIntensity,string ParticleIntensity)  EffectConfig
        {
            get
            {
                // Map the enum to corresponding strings for each effect type
                return this.Intensity switch
                {
                    EffectIntensityLevel.Low => (
                        RainIntensity: "Off",       // Rain intensity is Off for Low
                        SnowIntensity: "Simple",    // Snow intensity is Simple for Low
                        ParticleIntensity: "Off"    // Particle intensity is Off for Low
                    ),
                    EffectIntensityLevel.Medium => (
                        RainIntensity: "Medium",    // Rain intensity is Medium for Medium
                        SnowIntensity: "Medium",    // Snow intensity is Medium for Medium
                        ParticleIntensity: "Medium" // Particle intensity is Medium for Medium
                    ),
                    EffectIntensityLevel.High => (
                        RainIntensity: "High",      // Rain intensity is High for High
                        SnowIntensity: "High",       // Snow intensity is High for High
                        ParticleIntensity: "High"    // Particle intensity is High for High
                    ),
                    _ => (
                        RainIntensity: "Medium", //Default
                        SnowIntensity: "Medium", //Default
                        ParticleIntensity: "Medium"  //Default
                    )
                };
            }
        }
    }
}
