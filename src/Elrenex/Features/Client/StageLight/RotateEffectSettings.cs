/*
 * Holds origin and target angles and per-axis bounds for the rotate motion effect as a
 * menu-created asset, reported as MotionEffectType Rotate. Its nine fields match
 * PingPongEffectSettings in types and defaults under origin/target names, and
 * CopySpecificProperties copies each one into a clone after Clone has copied the base name and
 * transitionTime.
 */
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "RotateEffectSettings",
        menuName = "StageLight/Effect Settings/Rotate Effect",
        order = 5)]
    /// <summary>
    /// Represents configuration settings for the rotate effect in the stage lighting system.
    /// This effect defines the motion behavior of beams during rotation.
    /// </summary>
    public class RotateEffectSettings : EffectSettings
    {
        /// <summary>
        /// The default origin (-45, -30, -20) and target (45, 30, 20) lie within the X ±90, Y ±60,
        /// Z ±45 bounds declared below.
        /// </summary>
        public Vector3 angleOrigin = new Vector3(-45, -30, -20);
        public Vector3 angleTarget = new Vector3(45, 30, 20);
        public bool randomAngleMode = true;
        public float minAngleX = -90f;
        public float maxAngleX = 90f;
        public float minAngleY = -60f;
        public float maxAngleY = 60f;
        public float minAngleZ = -45f;
        public float maxAngleZ = 45f;
        public override EffectType EffectType => EffectType.MotionEffectType;
        public override MotionEffectType MotionEffectType => MotionEffectType.Rotate;
        protected override void CopySpecificProperties(EffectSettings target)
        {
            if (target is RotateEffectSettings settings)
            {
                settings.angleOrigin = angleOrigin;
                settings.angleTarget = angleTarget;
                settings.randomAngleMode = randomAngleMode;
                settings.minAngleX = minAngleX;
                settings.maxAngleX = maxAngleX;
                settings.minAngleY = minAngleY;
                settings.maxAngleY = maxAngleY;
                settings.minAngleZ = minAngleZ;
                settings.maxAngleZ = maxAngleZ;
            }
        }
    }
}
