/*
 * Configures the wave motion effect as a menu-created asset, reported as MotionEffectType Wave:
 * angle extremes with per-axis bounds, center-outward cycle values, timing options and a
 * propagation mode. EffectSettings.Clone copies the base name and transitionTime, then
 * CopySpecificProperties copies all fifteen fields here, so each timeline trigger's clone holds
 * its own values.
 */
using System;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "WaveEffectSettings",
        menuName = "StageLight/Effect Settings/Wave Effect",
        order = 4)]
    public class WaveEffectSettings : EffectSettings
    {
        /// <summary>
        /// Nested in the settings class, so other code refers to it as
        /// WaveEffectSettings.WavePropagationMode; new assets start at SmoothGradient.
        /// </summary>
        [Serializable]
        public enum WavePropagationMode
        {
            EvenOdd,
            SmoothGradient,
            CenterOutward
        }

        [Header("Wave Motion Settings")]
        public Vector3 angleMin = new Vector3(-45, -30, -20);
        public Vector3 angleMax = new Vector3(45, 30, 20);
        public bool randomAngleMode = true;
        public float minAngleX = -90f;
        public float maxAngleX = 90f;
        public float minAngleY = -60f;
        public float maxAngleY = 60f;
        public float minAngleZ = -45f;
        public float maxAngleZ = 45f;

        [Header("Center Outward Settings")]
        public float centerOutwardCycles = 1.5f;
        public bool centerOutwardPulseAtCenter = true;

        [Header("Timing & Sync")]
        public bool syncWaveWithTransition = true;
        public float customWaveCycleTime = 1.5f;

        [Header("Wave Propagation")]
        public WavePropagationMode propagationMode = WavePropagationMode.SmoothGradient;
        /// <summary>
        /// Has no initializer, so it starts false on new assets.
        /// </summary>
        public bool usedRandomModeWave;

        public override EffectType EffectType => EffectType.MotionEffectType;
        public override MotionEffectType MotionEffectType => MotionEffectType.Wave;
        protected override void CopySpecificProperties(EffectSettings target)
        {
            // The enum field is copied by value like the rest; the instance Clone makes from
            // GetType() always passes this type test.
            if (target is WaveEffectSettings settings)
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
                settings.centerOutwardCycles = centerOutwardCycles;
                settings.centerOutwardPulseAtCenter = centerOutwardPulseAtCenter;
                settings.syncWaveWithTransition = syncWaveWithTransition;
                settings.customWaveCycleTime = customWaveCycleTime;
                settings.propagationMode = propagationMode;
                settings.usedRandomModeWave = usedRandomModeWave;
            }
        }
    }
}
