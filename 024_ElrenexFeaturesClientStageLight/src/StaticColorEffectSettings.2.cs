using System;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Asset type for the static color effect, holding per-beam colors.
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(fileName = "StaticColorEffectSettings",
        menuName = "StageLight/Effect Settings/Color/Static Color",
        order = 7)]
    /// <summary>
    /// Configuration settings for applying a static color effect to light beams,
    /// with per-beam colors.
    /// </summary>
    public class StaticColorEffectSettings : EffectSettings
    {
        public ColorFrequency perBeamColor = new ColorFrequency();
        public override EffectType EffectType => EffectType.ColorEffectType;
        public override ColorEffectType ColorEffectType => ColorEffectType.StaticColor;
        /// <summary>
        /// Copies the per-beam color data onto a clone of the same type.
        /// </summary>
        protected override void CopySpecificProperties(EffectSettings target)
        {
            if (target is StaticColorEffectSettings settings)
            {
                settings.perBeamColor = perBeamColor;
            }
        }
    }
}
