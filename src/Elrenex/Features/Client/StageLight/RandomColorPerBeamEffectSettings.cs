/*
 * Marks a RandomPerBeam color effect as a menu-created asset; it has no fields of its own, so a
 * clone carries only the base name and transitionTime.
 */
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "RandomColorPerBeamEffectSettings",
        menuName = "StageLight/Effect Settings/Color/Random Color Per Beam",
        order = 7)]
    public class RandomColorPerBeamEffectSettings : EffectSettings
    {
        public override EffectType EffectType => EffectType.ColorEffectType;
        public override ColorEffectType ColorEffectType => ColorEffectType.RandomPerBeam;
        protected override void CopySpecificProperties(EffectSettings target)
        {
        }
    }
}
