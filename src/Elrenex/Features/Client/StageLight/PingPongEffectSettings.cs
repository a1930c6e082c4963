/*
 * Keeps angle extremes and per-axis bounds for the ping-pong motion effect as a menu-created Unity
 * asset, reported as MotionEffectType PingPong. Clone copies the base name and transitionTime,
 * then CopySpecificProperties copies all nine fields; as Vector3s, bools and floats they are
 * copied by value, so the clone holds its own values.
 */
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "PingPongEffectSettings",
        menuName = "StageLight/Effect Settings/PingPong Effect",
        order = 6)]
    /// <summary>
    /// Configuration settings for the PingPong effect, dictating the behavior and properties
    /// of light beams transitioning between defined angles in a PingPong pattern in 3D space.
    /// </summary>
    public class PingPongEffectSettings : EffectSettings
    {
        /// <summary>
        /// Defaults are symmetric about zero on each axis, X ±45, Y ±30, Z ±20, and lie within the
        /// X ±90, Y ±60, Z ±45 bounds declared below.
        /// </summary>
        public Vector3 angleMin = new Vector3(-45, -30, -20);
        public Vector3 angleMax = new Vector3(45, 30, 20);
        public bool randomAngleMode = true;
        public float minAngleX = -90f;
        public float maxAngleX = 90f;
        public float minAngleY = -60f;
        public float maxAngleY = 60f;
        public float minAngleZ = -45f;
        public float maxAngleZ = 45f;
        public override EffectType EffectType => EffectType.MotionEffectType;
        public override MotionEffectType MotionEffectType => MotionEffectType.PingPong;
        protected override void CopySpecificProperties(EffectSettings target)
        {
            if (target is PingPongEffectSettings settings)
            {
                settings.angleMin = angleMin;
                settings.angleMax = angleMax;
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
