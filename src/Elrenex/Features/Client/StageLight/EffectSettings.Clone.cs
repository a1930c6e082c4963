using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// None is the default that EffectSettings reports for non-intensity assets.
    /// </summary>
    public enum IntensityEffectType
    {
        None,
        SpectrumBased,
        PingPongIntensity,
        AlternatingBeams,
        WaveIntensity
    }

    /// <summary>
    /// Defines modes for RMS (Root Mean Square) intensity calculation methods.
    /// Each mode uses different techniques to average spectrum data for beam intensity control.
    /// </summary>
    public enum SpectrumIntensityMode
    {
        /// <summary>
        /// Standard RMS calculation using the root mean square formula with simple averaging.
        /// </summary>
        RMS,

        /// <summary>
        /// RMS calculation with weighted importance of different frequency bands for more perceptually accurate intensity.
        /// </summary>
        WeightedRMS,

        /// <summary>
        /// Uses the peak value of the spectrum data.
        /// </summary>
        Peak,

        /// <summary>
        /// RMS calculation that tracks and adapts to changing song dynamics over time.
        /// </summary>
        AdaptiveRMS
    }

    /// <summary>
    /// Base for all effect assets. Subclasses report their category in EffectType and override only
    /// the matching subtype, while the other subtypes stay None.
    /// </summary>
    public abstract partial class EffectSettings : ScriptableObject
    {
        /// <summary>
        /// Creates a deep copy of this settings asset.
        /// </summary>
        /// <returns>A new instance of the same settings type with copied values</returns>
        public EffectSettings Clone()
        {
            // CreateInstance makes a new in-memory object, not an asset saved to disk.
            var clone = (EffectSettings)CreateInstance(GetType());
            // Base properties are copied first, then the subclass adds its own fields.
            CopyBaseProperties(clone);
            CopySpecificProperties(clone);
            return clone;
        }

        /// <summary>
        /// Copies base properties from this instance to target
        /// </summary>
        private void CopyBaseProperties(EffectSettings target)
        {
            // Copy any base properties that all settings share
            target.name = this.name;
            target.transitionTime = transitionTime;
        }
    }
}
