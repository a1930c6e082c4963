/*
 * Stores a play time and an enabled flag for the simultaneous VFX effect as a menu-created asset,
 * reported as VfxEffectType VFX_Simultaneous; clones receive both values.
 */
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "SimultaneousEffectSettings",
        menuName = "StageLight/Effect Settings/VFX/Simultaneous Effect Settings",
        order = 30)]
    /// <summary>
    /// Represents the effect type configuration of the VFX Simultaneous Light.
    /// </summary>
    public class VFXSimultaneousEffectSettings : EffectSettings
    {
        public float playTime = 0.08f;
        /// <summary>
        /// Starts false on new assets, unlike VFXWaveEffectSettings.isEnabled, which starts true.
        /// </summary>
        public bool isEnabled = false;

        public override EffectType EffectType => EffectType.VfxEffectType;
        public override VfxEffectType VfxEffectType => VfxEffectType.VFX_Simultaneous;
        protected override void CopySpecificProperties(EffectSettings target)
        {
            if (target is VFXSimultaneousEffectSettings settings)
            {
                settings.isEnabled = isEnabled;
                settings.playTime = playTime;
            }
        }
    }
}
