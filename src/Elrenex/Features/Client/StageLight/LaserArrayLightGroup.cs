/*
 * Light group for multi-beam laser arrays. It offers the multi-motion effect list and maps the
 * active motion effect to the cone or fan settings held by the base group. Only LaserCone and
 * LaserFan map to stored settings, and any other effect gives null. Default creation falls back to
 * cone settings, and the group carries no VFX settings.
 */
#region

using System.Collections.Generic;

#endregion

namespace Elrenex.Features.Client.StageLight
{
    public class LaserArrayLightGroup : AbstractLightGroup
    {
        protected override void OnDisable()
        {
            base.OnDisable();
        }

        public override List<MotionEffectType> GetAvailableMotionEffects()
        {
            return Constants.MULTI_MOTION_EFFECTS;
        }

        public override EffectSettings GetCurrentMotionSettings()
        {
            return CurrentMotionEffect switch
            {
                MotionEffectType.LaserCone => coneSettings,
                MotionEffectType.LaserFan => fanSettings,
                _ => null
            };
        }

        public override EffectSettings CreateDefaultSettings()
        {
            EffectSettings currentSettings = CurrentMotionEffect switch
            {
                MotionEffectType.LaserCone => new ConeEffectSettings(),
                MotionEffectType.LaserFan => new FanEffectSettings(),
                _ => new ConeEffectSettings()
            };
            return currentSettings;
        }

        public override EffectSettings GetCurrentVFXSettings() => null;
    }
}
