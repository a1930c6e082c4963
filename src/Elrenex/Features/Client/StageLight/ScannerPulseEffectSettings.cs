using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Asset type for the scanner pulse motion effect, which shares menu order 3 with the other
    /// scanner assets.
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(fileName = "ScannerPulseEffectSettings",
        menuName = "StageLight/Effect Settings/Scanner Pulse",
        order = 3)]
    /// <summary>
    /// Configuration settings for creating a pulse-based effect for scanner light beams
    /// in the motion category of the stage lighting system.
    /// This class allows adjustments to the pulse speed and intensity range.
    /// </summary>
    public class ScannerPulseEffectSettings : EffectSettings
    {
        public float pulseSpeed = 3f;
        /// <summary>
        /// Left at the float default of 0, so by default a pulse drops fully dark before rising to
        /// maxIntensity.
        /// </summary>
        public float minIntensity;

        public float maxIntensity = 1f;
        public override EffectType EffectType => EffectType.MotionEffectType;
        public override MotionEffectType MotionEffectType => MotionEffectType.ScannerPulse;
        /// <summary>
        /// Copies the pulse speed and intensity range onto a clone of the same type.
        /// </summary>
        protected override void CopySpecificProperties(EffectSettings target)
        {
            if (target is ScannerPulseEffectSettings settings)
            {
                settings.pulseSpeed = pulseSpeed;
                settings.minIntensity = minIntensity;
                settings.maxIntensity = maxIntensity;
            }
        }
    }
}
