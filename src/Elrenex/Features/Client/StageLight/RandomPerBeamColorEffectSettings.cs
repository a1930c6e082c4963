/*
 * Settings asset that marks a color effect as random per beam. It adds no fields beyond the base
 * transitionTime, so its copy override does nothing.
 */
#region

using UnityEngine;

#endregion

namespace Elrenex.Features.Client.StageLight
{
    [System.Serializable]
    [CreateAssetMenu(
        fileName = "RandomPerBeamColorEffectSettings",
        menuName = "StageLight/Effect Settings/Color/Random Per Beam",
        order = 11)]
    public class RandomPerBeamColorEffectSettings : EffectSettings
    {
        public override EffectType EffectType => EffectType.ColorEffectType;
        public override ColorEffectType ColorEffectType => ColorEffectType.RandomPerBeam;

        protected override void CopySpecificProperties(EffectSettings target)
        {
        }
    }
}
