/*
 * Group for particle-system effects rather than beams. It reports no motion settings and a null
 * motion list. It maps the active VFX effect to the simultaneous or wave VFX settings held by the
 * base group, or null for any other effect.
 */
#region

using System.Collections.Generic;

#endregion

namespace Elrenex.Features.Client.StageLight
{
    public class VFXsGroup : AbstractLightGroup
    {
        public override EffectSettings GetCurrentMotionSettings() => null;

        public override List<MotionEffectType> GetAvailableMotionEffects() => null;

        /// <summary>
        /// Builds new settings instead of returning stored ones, and unknown VFX effects fall back
        /// to simultaneous settings.
        /// </summary>
        public override EffectSettings CreateDefaultSettings()
        {
            EffectSettings currentSettings = CurrentVFXEffect switch
            {
                VfxEffectType.VFX_Simultaneous => new VFXSimultaneousEffectSettings(),
                VfxEffectType.VFX_Wave => new VFXWaveEffectSettings(),
                _ => new VFXSimultaneousEffectSettings()
            };
            return currentSettings;
        }

        public override EffectSettings GetCurrentVFXSettings()
        {
            return CurrentVFXEffect switch
            {
                VfxEffectType.VFX_Simultaneous => vfxSimultaneousEffectSettings,
                VfxEffectType.VFX_Wave => vfxWaveEffectSettings,
                _ => null
            };
        }
    }
}
