/*
 * Light group for single beams. It offers the single-light motion effect list and maps the active
 * motion effect to the wave, ping-pong, rotate or circle-rotate settings held by the base group.
 * Any other effect returns null, and the group has no VFX settings.
 */
#region

using System.Collections.Generic;

#endregion

namespace Elrenex.Features.Client.StageLight
{
    public class NormalLightGroup : AbstractLightGroup
    {
        protected override void OnDisable()
        {
            base.OnDisable();
        }

        public override EffectSettings GetCurrentMotionSettings()
        {
            return CurrentMotionEffect switch
            {
                MotionEffectType.Wave => waveSettings,
                MotionEffectType.PingPong => pingPongEffectSettings,
                MotionEffectType.Rotate => rotateSettings,
                MotionEffectType.Circle_Rotate => circleRotateSettings,
                _ => null
            };
        }

        public override List<MotionEffectType> GetAvailableMotionEffects() => Constants.SINGLE_LIGHT_MOTION_EFFECTS;

        /// <summary>
        /// Builds fresh settings for the active effect rather than returning the stored ones. An
        /// effect outside the four falls back to wave settings.
        /// </summary>
        public override EffectSettings CreateDefaultSettings()
        {
            return CurrentMotionEffect switch
            {
                MotionEffectType.Wave => new WaveEffectSettings(),
                MotionEffectType.Rotate => new RotateEffectSettings(),
                MotionEffectType.Circle_Rotate => new CircleRotateEffectSettings(),
                MotionEffectType.PingPong => new PingPongEffectSettings(),
                _ => new WaveEffectSettings()
            };
        }

        public override EffectSettings GetCurrentVFXSettings() => null;
    }
}
