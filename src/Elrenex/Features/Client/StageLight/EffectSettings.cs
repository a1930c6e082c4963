#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Base abstract class for all effect settings.
    /// Uses dictionary-based dispatchers to create default settings by type.
    /// </summary>
    [Serializable]
    public abstract partial class EffectSettings : ScriptableObject
    {
        /// <summary>
        /// Shared by every effect type; Clone always carries it over.
        /// </summary>
        public float transitionTime = 1f;

        /// <summary>
        /// Abstract properties to be implemented by subclasses.
        /// </summary>
        public abstract EffectType EffectType { get; }

        /// <summary>
        /// Default empty property for MotionEffectType; overridden in motion settings.
        /// </summary>
        public virtual MotionEffectType MotionEffectType => MotionEffectType.None;

        /// <summary>
        /// Default empty property for ColorEffectType; overridden in color settings.
        /// </summary>
        public virtual ColorEffectType ColorEffectType => ColorEffectType.None;

        /// <summary>
        /// Default empty property for IntensityEffectType; overridden in intensity settings.
        /// </summary>
        public virtual IntensityEffectType IntensityEffectType => IntensityEffectType.None;

        /// <summary>
        /// Default empty property for VfxEffectType; overridden in vfx settings.
        /// </summary>
        public virtual VfxEffectType VfxEffectType => VfxEffectType.None;

        /// <summary>
        /// Dictionary-based dispatcher for creating default effect settings by type.
        /// Maps enum values to corresponding settings classes.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<object, Type>> EffectMappings = new()
        {
            {
                typeof(MotionEffectType), new Dictionary<object, Type>
                {
                    { MotionEffectType.LaserCone, typeof(ConeEffectSettings) },
                    { MotionEffectType.LaserFan, typeof(FanEffectSettings) },
                    { MotionEffectType.ScannerSweep, typeof(ScannerSweepEffectSettings) },
                    { MotionEffectType.ScannerPulse, typeof(ScannerPulseEffectSettings) },
                    { MotionEffectType.ScannerRotate, typeof(ScannerRotateEffectSettings) },
                    { MotionEffectType.Wave, typeof(WaveEffectSettings) },
                    { MotionEffectType.Rotate, typeof(RotateEffectSettings) },
                    { MotionEffectType.Circle_Rotate, typeof(CircleRotateEffectSettings) },
                    { MotionEffectType.PingPong, typeof(PingPongEffectSettings) }
                }
            },
            {
                typeof(ColorEffectType), new Dictionary<object, Type>
                {
                    { ColorEffectType.StaticColor, typeof(StaticColorEffectSettings) },
                    { ColorEffectType.RandomPerBeam, typeof(RandomPerBeamColorEffectSettings) },
                    { ColorEffectType.PingPongColor, typeof(PingPongColorEffectSettings) }
                }
            },
            {
                typeof(IntensityEffectType), new Dictionary<object, Type>
                {
                    { IntensityEffectType.SpectrumBased, typeof(SpectrumBasedIntensityEffectSettings) },
                    { IntensityEffectType.PingPongIntensity, typeof(PingPongIntensityEffectSettings) },
                    { IntensityEffectType.AlternatingBeams, typeof(AlternatingBeamsIntensityEffectSettings) },
                    { IntensityEffectType.WaveIntensity, typeof(WaveIntensityEffectSettings) }
                }
            },
            {
                typeof(VfxEffectType), new Dictionary<object, Type>
                {
                    { VfxEffectType.VFX_Simultaneous, typeof(VFXSimultaneousEffectSettings) },
                    { VfxEffectType.VFX_Wave, typeof(VFXWaveEffectSettings) }
                }
            }
        };

        /// <summary>
        /// Creates default settings for a given enum value using dictionary lookup.
        /// Avoids switch statements; easily extensible.
        /// </summary>
        /// <typeparam name="TEnum">The enum type (e.g., MotionEffectType).</typeparam>
        /// <param name="effectEnum">The specific enum value.</param>
        /// <returns>Instance of the mapped settings class, or null if not found.</returns>
        public static EffectSettings CreateDefault<TEnum>(TEnum effectEnum) where TEnum : struct, Enum
        {
            // Looks up the enum's own type first, then the value; the value is boxed as an object
            // key, which matches by equality.
            var enumType = typeof(TEnum);
            if (!EffectMappings.TryGetValue(enumType, out var mapping) || !mapping.TryGetValue(effectEnum, out var settingsType))
            {
                Debug.LogWarning($"[EffectSettings] No mapping for {enumType.Name}.{effectEnum}");
                return null;
            }
            // The type is created with ScriptableObject.CreateInstance, so a mapped type must
            // derive from EffectSettings or the cast yields null.
            var settings = CreateInstance(settingsType) as EffectSettings;
            if (settings != null)
            {
                // Example: MotionEffectType.Wave gives the name "Wave Settings".
                settings.name = $"{effectEnum} Settings";
            }
            return settings;
        }

        /// <summary>
        /// Virtual method for copying specific properties in subclasses.
        /// </summary>
        protected virtual void CopySpecificProperties(EffectSettings target)
        {
        }
    }
}
