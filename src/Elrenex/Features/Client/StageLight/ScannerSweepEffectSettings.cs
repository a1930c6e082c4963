/*
 * Stores origin and target values for the sweep speed and sweep range of the scanner-sweep motion
 * effect as a menu-created asset, reported as MotionEffectType ScannerSweep.
 */
using UnityEngine;
namespace Elrenex.Features.Client.StageLight
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "ScannerSweepEffectSettings",
        menuName = "StageLight/Effect Settings/Scanner Sweep",
        order = 3)]
    public class ScannerSweepEffectSettings : EffectSettings
    {
        public float sweepSpeedOrigin = 1f;
        public float sweepSpeedTarget = 4f;
        public float sweepRangeOrigin = 90f;
        public float sweepRangeTarget = 270f;
        public override EffectType EffectType => EffectType.MotionEffectType;
        public override MotionEffectType MotionEffectType => MotionEffectType.ScannerSweep;
        protected override void CopySpecificProperties(EffectSettings target)
        {
            // Clone creates the target with GetType(), so this branch runs and copies all four
            // floats; a target of any other type is left as it was.
            if (target is ScannerSweepEffectSettings settings)
            {
                settings.sweepSpeedOrigin = sweepSpeedOrigin;
                settings.sweepSpeedTarget = sweepSpeedTarget;
                settings.sweepRangeOrigin = sweepRangeOrigin;
                settings.sweepRangeTarget = sweepRangeTarget;
            }
        }
    }
}
