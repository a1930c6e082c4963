/*
 * Holds the angle settings for the circle-rotate motion effect as an asset created from the
 * StageLight menu, and reports itself as a MotionEffectType of Circle_Rotate. EffectSettings.Clone
 * copies the base name and transitionTime, then calls CopySpecificProperties here for the five
 * angle fields.
 */
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "CircleRotateEffectSettings",
        menuName = "StageLight/Effect Settings/Circle Rotate",
        order = 5)]
    public class CircleRotateEffectSettings : EffectSettings
    {
        public float angleOrigin = 0;
        public float angleTarget = 120;
        public bool randomAngle = true;
        public float minAngle = 0f;
        public float maxAngle = 90f;

        public override EffectType EffectType => EffectType.MotionEffectType;
        public override MotionEffectType MotionEffectType => MotionEffectType.Circle_Rotate;
        protected override void CopySpecificProperties(EffectSettings target)
        {
            // Clone builds the target with CreateInstance(GetType()), so copies made there pass
            // this test; a target of any other type receives none of these fields.
            if (target is CircleRotateEffectSettings settings)
            {
                settings.angleOrigin = angleOrigin;
                settings.angleTarget = angleTarget;
                settings.randomAngle = randomAngle;
                settings.minAngle = minAngle;
                settings.maxAngle = maxAngle;
            }
        }
    }
}
