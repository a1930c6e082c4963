/*
 * Holds rotation and spread-angle values for the laser-fan motion effect as a menu-created Unity
 * asset, reported as MotionEffectType LaserFan. EffectSettings.Clone copies the base name and
 * transitionTime and then calls CopySpecificProperties here, which transfers all fourteen fan
 * fields, so a clone held by a timeline trigger keeps its own values apart from the source asset.
 */
using System;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "FanEffectSettings",
        menuName = "StageLight/Effect Settings/Fan Effect",
        order = 2)]
    public class FanEffectSettings : EffectSettings
    {
        [Header("Fan Settings")]
        public Vector3 angleOrigin = Vector3.zero;
        public Vector3 angleTarget = new Vector3(0, 180, 0);
        public bool randomAngleMode = true;
        public float minAngleX = -30f;
        public float maxAngleX = 30f;
        public float maxAngleY = 360f;
        public float minAngleZ = -30f;
        public float maxAngleZ = 30f;
        public float spreadAngleOrigin = 30;
        public float targetSpreadAngle = 60;
        public bool randomSpreadAngleMode = true;
        public float minSpreadAngle = 20;
        public float maxSpreadAngle = 90f;
        /// <summary>
        /// Has no initializer, so new assets start it at 0 against a maxAngleY of 360; it is
        /// declared apart from the other bounds but copied with them.
        /// </summary>
        public float minAngleY;
        public override EffectType EffectType => EffectType.MotionEffectType;
        public override MotionEffectType MotionEffectType => MotionEffectType.LaserFan;
        protected override void CopySpecificProperties(EffectSettings target)
        {
            if (target is FanEffectSettings settings)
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
                settings.spreadAngleOrigin = spreadAngleOrigin;
                settings.targetSpreadAngle = targetSpreadAngle;
                settings.randomSpreadAngleMode = randomSpreadAngleMode;
                settings.minSpreadAngle = minSpreadAngle;
                settings.maxSpreadAngle = maxSpreadAngle;
            }
        }
    }
}
