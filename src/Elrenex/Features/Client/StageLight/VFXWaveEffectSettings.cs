/*
 * Holds a single enabled flag for the wave VFX effect as a menu-created asset, reported as
 * VfxEffectType VFX_Wave.
 */
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "VFXWaveEffectSettings",
        menuName = "StageLight/Effect Settings/VFX/Wave Effect Settings",
        order = 30)]
    /// <summary>
    /// Represents the configuration for the VFX Wave Effect in the stage lighting system.
    /// </summary>
    public class VFXWaveEffectSettings : EffectSettings
    {
        public bool isEnabled = true;
        public override EffectType EffectType => EffectType.VfxEffectType;
        public override VfxEffectType VfxEffectType => VfxEffectType.VFX_Wave;
        protected override void CopySpecificProperties(EffectSettings target)
        {
            // A clone made by EffectSettings.Clone keeps this flag along with the base name and
            // transitionTime.
            if (target is VFXWaveEffectSettings settings)
            {
                settings.isEnabled = isEnabled;
            }
        }
    }
}
