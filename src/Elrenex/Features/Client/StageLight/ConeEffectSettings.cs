/*
 * Stores rotation, radius and cone-angle values for the laser-cone motion effect as a menu-created
 * Unity asset, reported as MotionEffectType LaserCone. EffectTriggerData clones each mode's asset
 * through EffectSettings.Clone, which copies the base name and transitionTime and then the fields
 * handled in CopySpecificProperties, so a timeline trigger edits its own instance rather than the
 * shared asset.
 */
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "ConeEffectSettings",
        menuName = "StageLight/Effect Settings/Cone Effect",
        order = 1)]
    public class ConeEffectSettings : EffectSettings
    {
        public ShapeBeamType ShapeType;
        [Header("Cone Settings")]
        public Vector3 angleOrigin = new Vector3(90, 0, 0);
        public Vector3 angleTarget = new Vector3(90, 0, 0);
        public float radius = 0.1f;
        public bool randomAngleMode = true;
        public float minAngleX = -90f;
        public float maxAngleX = 90f;
        public float minAngleY = -90f;
        public float maxAngleY = -90f;
        public float minAngleZ = 0;
        public float maxAngleZ = 0;

        /// <summary>
        /// The cone-angle group follows the rotation group: origin and target values, a random flag
        /// and a min/max pair, with floats that have no initializer starting at 0.
        /// </summary>
        public float coneAngleOrigin;
        public float coneAngleTarget;
        public bool randomConeAngleMode = true;
        public float minConeAngle;
        public float maxConeAngle = 90f;
        public override EffectType EffectType => EffectType.MotionEffectType;
        public override MotionEffectType MotionEffectType => MotionEffectType.LaserCone;
        /// <summary>
        /// Copies the rotation, radius and cone-angle fields onto a clone of the same type.
        /// </summary>
        protected override void CopySpecificProperties(EffectSettings target)
        {
            // Pattern test guards the field copies; an instance made by Clone from GetType()
            // always matches it.
            if (target is ConeEffectSettings settings)
            {
                settings.angleOrigin = angleOrigin;
                settings.angleTarget = angleTarget;
                settings.radius = radius;
                settings.randomAngleMode = randomAngleMode;
                settings.minAngleX = minAngleX;
                settings.maxAngleX = maxAngleX;
                settings.minAngleY = minAngleY;
                settings.maxAngleY = maxAngleY;
                settings.minAngleZ = minAngleZ;
                settings.maxAngleZ = maxAngleZ;
                settings.coneAngleOrigin = coneAngleOrigin;
                settings.coneAngleTarget = coneAngleTarget;
                settings.randomConeAngleMode = randomConeAngleMode;
                settings.minConeAngle = minConeAngle;
                settings.maxConeAngle = maxConeAngle;

            }
        }
    }
}
