/*
 * Settings asset that selects the spectrum-based intensity effect. It adds no fields beyond the
 * base transitionTime, so its copy override has nothing to copy.
 */
#region

using UnityEngine;

#endregion

namespace Elrenex.Features.Client.StageLight
{
    [System.Serializable]
    [CreateAssetMenu(
        fileName = "SpectrumBasedIntensityEffectSettings",
        menuName = "StageLight/Effect Settings/Intensity/Spectrum Based",
        order = 20)]
    public class SpectrumBasedIntensityEffectSettings : EffectSettings
    {
        public override EffectType EffectType => EffectType.IntensityEffectType;
        public override IntensityEffectType IntensityEffectType => IntensityEffectType.SpectrumBased;

        protected override void CopySpecificProperties(EffectSettings target)
        {
        }
    }
}
