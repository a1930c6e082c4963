/*
 * Stores a speed, an intensity range and a direction flag for the ping-pong intensity effect as a
 * menu-created asset, reported as IntensityEffectType PingPongIntensity; CopySpecificProperties
 * gives clones the same four values.
 */
using UnityEngine;
namespace Elrenex.Features.Client.StageLight
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "PingPongIntensityEffectSettings",
        menuName = "StageLight/Effect Settings/Intensity/PingPong Intensity",
        order = 21)]
    public class PingPongIntensityEffectSettings : EffectSettings
    {
        public float pingPongSpeed = 2f;
        public float minIntensity = 0.1f;
        public float maxIntensity = 1f;
        public bool forwardDirection = true;
        public override EffectType EffectType => EffectType.IntensityEffectType;
        public override IntensityEffectType IntensityEffectType => IntensityEffectType.PingPongIntensity;
        protected override void CopySpecificProperties(EffectSettings target)
        {
            // Only a PingPongIntensityEffectSettings target receives the four fields, and the
            // instance Clone makes from GetType() always is one.
            if (target is PingPongIntensityEffectSettings settings)
            {
                settings.pingPongSpeed = pingPongSpeed;
                settings.minIntensity = minIntensity;
                settings.maxIntensity = maxIntensity;
                settings.forwardDirection = forwardDirection;
            }
        }
    }
}
