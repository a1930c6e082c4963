/*
 * Holds beat-detector tuning as a ScriptableObject asset created from the StageLight entry of the
 * editor's asset menu. It has no behaviour of its own, only serialized values for FFT size,
 * detection thresholds, per-band flux weights, smoothing, intensity mapping and BPM history.
 */
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    [CreateAssetMenu(menuName = "StageLight/Advanced Beat Detector Settings")]
    public class AdvancedBeatDetectorSettings : ScriptableObject
    {
        [Header("FFT")]
        public int windowSize = 512;      // Power of 2
        public int historySize = 16;     // Energy history

        [Header("Detection")]
        public float sensitivity = 1.8f;
        public float energyThreshold = 1.4f;
        public float phaseThreshold = 0.6f;

        public float superFluxSensitivity = 1.6f;
        public float minBeatInterval = 0.18f; // sec
        
        [Header("SuperFlux Band Weights")]
        public float superFluxWeightLow = 2.0f;     // Kick / Bass kuat
        public float superFluxWeightMid = 1.0f;     // Vocal / synth / lead (mid besar cukup bagus)
        public float superFluxWeightHigh = 0.4f;    // Hi-hat / treble (nilai lebih kecil karna tiap hopsize 5ms)

        [Header("Smoothing")]
        public float smoothingAlpha = 0.25f;
        public float noiseGateThreshold = 0.008f;

        [Header("Intensity")]
        public float intensityScale = 600f;
        public float intensityOffset = 0.3f;
        public float minIntensity = 0.05f;
        public float maxIntensity = 12f;
        public float minIntensityThreshold = 0.0005f;

        [Header("BPM")]
        public int maxBeatHistory = 12;
    }
}
