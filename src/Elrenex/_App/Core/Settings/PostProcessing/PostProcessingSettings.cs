/*
 * Holds the post-processing switch and the bloom values as a settings asset. Each setter stores
 * its value, clamping the bloom values at zero, and then calls ApplySettings with this asset. The
 * bloom product is recalculated in OnSettingsChangedHandler from the contributions registered
 * under the BloomIntensity name.
 */
using System;
using System.Linq;
using Elrenex.Core.Settings;
using UnityEngine;

namespace Elrenex._App.Core.Settings.PostProcessing
{
    /// <summary>
    /// Post-processing switch and bloom; registered factors multiply into FinalBloomIntensity.
    /// </summary>
    [Serializable]
    [CreateAssetMenu(fileName = "GlobalPostProcessingSettings", menuName = "TORREBEX_GLOBAL_SETTINGS/PostProcessing")]
    public class PostProcessingSettings : BaseSettings<PostProcessingSettings>
    {
        [SerializeField] private bool _isUsePostProcessing = true;
        [SerializeField] private float _bloomIntensity = 1f;
        [SerializeField] private float _bloomThreshold = 0.9f;
        /// <summary>
        /// Not serialized, so it stays 1 whatever _bloomIntensity holds, until
        /// OnSettingsChangedHandler runs.
        /// </summary>
        private float _finalBloomIntensity = 1f;

        public bool IsUsePostProcessing
        {
            get => _isUsePostProcessing;
            set { _isUsePostProcessing = value; ApplySettings(this); }
        }

        public float BloomIntensity
        {
            get => _bloomIntensity;
            // Negative input is stored as 0, so -0.5 becomes 0 before ApplySettings is called.
            set { _bloomIntensity = Mathf.Max(0f, value); ApplySettings(this); }
        }

        public float BloomThreshold
        {
            get => _bloomThreshold;
            set { _bloomThreshold = Mathf.Max(0f, value); ApplySettings(this); }
        }

        public float FinalBloomIntensity => _finalBloomIntensity;

        protected override void OnSettingsChangedHandler()
        {
            // Aggregate starts from the base and multiplies in each contribution: a base of 1.5
            // with factors 2 and 0.5 gives 1.5. With no contributions, the result is the base
            // itself.
            _finalBloomIntensity = GetContributions<float>(nameof(BloomIntensity)).Aggregate(_bloomIntensity, (v, f) => v * f);
        }
    }
}
