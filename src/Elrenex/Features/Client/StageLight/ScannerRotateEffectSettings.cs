using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Asset type for the scanner rotate motion effect.
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(fileName = "ScannerRotateEffectSettings",
        menuName = "StageLight/Effect Settings/Scanner Rotate",
        order = 3)]
    /// <summary>
    /// Configuration settings for the scanner rotate effect, which determines the motion behavior
    /// of light beams around a defined axis.
    /// </summary>
    public class ScannerRotateEffectSettings : EffectSettings
    {
        public float rotationSpeed = 1.5f;

        /// <summary>
        /// Axis the beams turn around; defaults to world up.
        /// </summary>
        public Vector3 rotationAxis = Vector3.up;

        public override EffectType EffectType => EffectType.MotionEffectType;
        public override MotionEffectType MotionEffectType => MotionEffectType.ScannerRotate;
        /// <summary>
        /// Copies the speed and axis onto a clone of the same type.
        /// </summary>
        protected override void CopySpecificProperties(EffectSettings target)
        {
            if (target is ScannerRotateEffectSettings settings)
            {
                settings.rotationSpeed = rotationSpeed;
                settings.rotationAxis = rotationAxis;
            }
        }
    }
}
