using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Asset type for the wave intensity effect; the inspector limits the minimum to 0..1 and the
    /// maximum to 0..10.
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(fileName = "WaveIntensityEffectSettings",
        menuName = "StageLight/Effect Settings/Intensity/Wave Intensity",
        order = 23)]
    /// <summary>
    /// Configuration settings for simulating a wavelike intensity-based effect
    /// in light beams, where brightness oscillates within a specified range.
    /// </summary>
    public class WaveIntensityEffectSettings : EffectSettings
    {
        /// <summary>
        /// Represents the minimum intensity value for a wave-based intensity effect in light beams.
        /// This controls the lowest brightness level of the beams during the wave cycle.
        /// </summary>
        [Range(0, 1)] public float minIntensity = 0.1f;

        /// <summary>
        /// Represents the maximum intensity value for the wave effect on light beams.
        /// This parameter specifies the peak brightness level that the light effect can reach
        /// as the intensity cycles between a defined minimum and maximum.
        /// </summary>
        [Range(0, 10)] public float maxIntensity = 1f;


        /// <summary>
        /// Specifies the type of effect, set as IntensityEffect, indicating
        /// that this configuration is primarily dedicated to beam intensity
        /// modulation effects.
        /// </summary>
        public override EffectType EffectType => EffectType.IntensityEffectType;
        public override IntensityEffectType IntensityEffectType => IntensityEffectType.WaveIntensity;
        /// <summary>
        /// Copies both intensity bounds onto a clone of the same type; other target types are
        /// ignored.
        /// </summary>
        protected override void CopySpecificProperties(EffectSettings target)
        {
            if (target is WaveIntensityEffectSettings settings)
            {
                settings.minIntensity = minIntensity;
                settings.maxIntensity = maxIntensity;
            }
        }
    }
}
