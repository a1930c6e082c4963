/*
 * Holds the shared stage-light constants: mode names as strings, timing and angle factors, value
 * ranges, and lists of effect enum values for each category. The strings and numbers are const, so
 * each caller gets its own copy when it is compiled.
 */
using System.Collections.Generic;

namespace Elrenex.Features.Client.StageLight
{
    public static class Constants
    {
        // Motion Effect Modes
        public const string WAVE = "Wave";
        public const string PINGPONG = "PingPong";
        public const string ROTATE = "Rotate";
        public const string CIRCLE_ROTATE = "CircleRotate";
        public const string CONE = "Cone";
        public const string FAN = "Fan";

        // Scanner Motion Modes
        public const string SCANNER_SWEEP = "ScannerSweep";
        public const string SCANNER_PULSE = "ScannerPulse";
        public const string SCANNER_ROTATE = "ScannerRotate";

        // Color Effect Modes
        public const string STATIC_COLOR = "StaticColor";
        public const string RANDOM_PER_BEAM = "RandomPerBeam";
        public const string PINGPONG_COLOR = "PingPongColor";

        // Intensity Effect Modes
        public const string SPECTRUM_BASED = "SpectrumBased";
        public const string PINGPONG_INTENSITY = "PingPongIntensity";
        public const string ALTERNATING_BEAMS = "AlternatingBeams";
        public const string WAVE_INTENSITY = "WaveIntensity";

        // VFX Effect Modes
        public const string VFX_SIMULTANEOUS = "VFX_Simultaneous";
        public const string VFX_WAVE = "VFX_Wave";

        // Control Group Modes
        public const string MULTI_LIGHT_GROUP = "MULTI_LIGHT_GROUP";
        /// <summary>
        /// These values are upper case with underscores, unlike the other mode names. String
        /// equality with == is case-sensitive, so compared names must match exactly.
        /// </summary>
        public const string SINGLE_LIGHT_GROUP = "SINGLE_LIGHT_GROUP";
        public const string VFX_GROUP = "VFX_GROUP";

        // Time and Progress Constants
        public const float TIME_ZERO = 0f;
        public const float FULL_PROGRESS = 1f;
        public const float EPSILON = 0.0001f;
        /// <summary>
        /// Shares the 0.01 s value with MIN_TRANSITION_DURATION and MIN_TRANSITION_TIME. EPSILON is
        /// a hundred times smaller.
        /// </summary>
        public const float MIN_DURATION = 0.01f;

        // Angle Calculations
        public const float HALF_DIVISOR = 2f;
        /// <summary>
        /// Dividing by 2 halves a full angle, for example a 60-degree spread into 30 degrees on
        /// each side.
        /// </summary>
        public const float HALF_CONE_DIVISOR = 2f;

        // Timeout
        public const float TIME_OUT = 5f;

        // Direction and Spread
        public const float NO_SPREAD = 0f;

        // Special Status
        public const float INVALID_TRANSITION_THRESHOLD = 0f;

        // Motion Calculations
        public const float FULL_ROTATION_DEGREES = 360f;
        public const float MIN_TRANSITION_DURATION = 0.01f;

        // SIN() OFFSET
        public const float SIN_OFFSET_TO_POSITIVE = 1f;
        /// <summary>
        /// Used as (s + 1) * 0.5 together with SIN_OFFSET_TO_POSITIVE, these map a sine from -1..1
        /// into 0..1: -1 gives 0, 0 gives 0.5 and 1 gives 1.
        /// </summary>
        public const float SIN_TO_UNIT_SCALE = 0.5f;
        /// <summary>
        /// 2π is about 6.2832 radians, one full turn, equal to FULL_ROTATION_DEGREES of 360.
        /// </summary>
        public const float FULL_CYCLE_RADIANS = 2f * UnityEngine.Mathf.PI;

        // Phase Offsets
        public const float PHASE_OFFSET_EVEN = 0f;
        /// <summary>
        /// π is half of FULL_CYCLE_RADIANS. Since sin(x + π) = -sin(x), a wave shifted by this
        /// value moves exactly opposite to one shifted by PHASE_OFFSET_EVEN.
        /// </summary>
        public const float PHASE_OFFSET_HALF_CYCLE = UnityEngine.Mathf.PI;

        // Index Modulo
        public const int EVEN_INDEX_REMAINDER = 0;

        // Ping-Pong Motion
        public const float PINGPONG_CYCLE_FACTOR = 2f;

        // Transition Calculations
        public const float MIN_TRANSITION_TIME = 0.01f;
        /// <summary>
        /// At 0.25 s this is 25 times MIN_TRANSITION_TIME.
        /// </summary>
        public const float DEFAULT_TRANSITION_TIME = 0.25f;

        // Direction Calculations
        public const float NORMALIZED_PHASE_RANGE = 1f;
        public const float AMPLIFICATION_FACTOR = 10f;

        // noise scroll
        public const float NOISE_SCROLL_SPEED_MIN = -5f;
        /// <summary>
        /// The range is symmetric around 0, so it covers both signs with a magnitude of up to 5.
        /// </summary>
        public const float NOISE_SCROLL_SPEED_MAX = 5f;

        public const float THRESHOLD = 0.5f;

        // Mode 1
        public const int MODE_1_WAVES_MIN = 0;
        public const int MODE_1_WAVES_MAX = 5;
        
        // Mode common
        public const float OFF = 0f;
        public const float ON = 1f;
        
        // Mode common
        public const int SPEED_MIN = 0;
        /// <summary>
        /// These are integer bounds; if both ends are included, 0 to 15 gives 16 values.
        /// </summary>
        public const int SPEED_MAX = 15;

        // Motion Effect Modes
        public static readonly List<MotionEffectType> MULTI_MOTION_EFFECTS = new List<MotionEffectType>
        {
            MotionEffectType.LaserCone,
            MotionEffectType.LaserFan
        };

        /// <summary>
        /// readonly fixes only the field reference. Each list is one shared instance, so adding or
        /// removing items changes it for every reader. A MotionEffectType that is in neither motion
        /// list belongs to no motion category here.
        /// </summary>
        public static readonly List<MotionEffectType> SINGLE_LIGHT_MOTION_EFFECTS = new List<MotionEffectType>
        {
            MotionEffectType.Wave,
            MotionEffectType.PingPong,
            MotionEffectType.Circle_Rotate,
            MotionEffectType.Rotate
        };

        // Color Effect Modes
        public static readonly List<ColorEffectType> COLOR_EFFECTS = new List<ColorEffectType>
        {
            ColorEffectType.StaticColor,
            ColorEffectType.RandomPerBeam,
            ColorEffectType.PingPongColor,
        };

        // Intensity Effect Modes
        public static readonly List<IntensityEffectType> INTENSITY_EFFECTS = new List<IntensityEffectType>
        {
            IntensityEffectType.SpectrumBased,
            IntensityEffectType.WaveIntensity,
            IntensityEffectType.PingPongIntensity,
            IntensityEffectType.AlternatingBeams,
        };

        // VFX Effect Modes
        public static readonly List<VfxEffectType> VFX_EFFECTS = new List<VfxEffectType>
        {
            VfxEffectType.VFX_Wave,
        };
    }

}
