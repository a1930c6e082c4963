using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Asset type for the alternating-beams intensity effect, listed after ping-pong in the
    /// intensity menu by its order value.
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(fileName = "AlternatingBeamsIntensityEffectSettings",
        menuName = "StageLight/Effect Settings/Intensity/Alternating Beams",
        order = 22)]
    /// <summary>
    /// Configuration settings for creating an intensity-based effect that alternates the visibility
    /// or brightness of light beams, producing a flickering or rhythmic visual effect.
    /// </summary>
    public class AlternatingBeamsIntensityEffectSettings : EffectSettings
    {
        public float alternateSpeed = 1.5f;
        public float brightIntensity = 1f;
        public float dimIntensity = 0.1f;

        /// <summary>
        /// Specifies the type of effect, set as IntensityEffect, indicating
        /// that this configuration is primarily dedicated to beam intensity
        /// modulation effects.
        /// </summary>
        public override EffectType EffectType => EffectType.IntensityEffectType;
        public override IntensityEffectType IntensityEffectType => IntensityEffectType.AlternatingBeams;
        /// <summary>
        /// Copies the speed and both intensity levels onto a clone; a target of any other settings
        /// type is left untouched.
        /// </summary>
        protected override void CopySpecificProperties(EffectSettings target)
        {
            if (target is AlternatingBeamsIntensityEffectSettings settings)
            {
                settings.alternateSpeed = alternateSpeed;
                settings.brightIntensity = brightIntensity;
                settings.dimIntensity = dimIntensity;
            }
        }
    }
}
