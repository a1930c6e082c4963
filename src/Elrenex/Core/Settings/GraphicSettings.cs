/*
 * Holds the player's graphics options as a Unity asset and pushes them into Unity's
 * QualitySettings, Screen and Application. Each public setter stores its value, sometimes clamped
 * or normalized, and then calls the base class's ApplySettings with this object. The overridden
 * OnSettingsChangedHandler hook forwards to ApplyToUnityEngine, which applies the quality preset
 * first and then overrides anti-aliasing, shadows, LOD bias, resolution, v-sync and the frame cap
 * from the stored fields. ShadowConfig, LODConfig and MaxParticleCount are read-only values
 * derived from the stored levels, and Reset rewrites the fields directly.
 */
using System;
using UnityEngine;

namespace Elrenex.Core.Settings
{
    [Serializable]
    [CreateAssetMenu(fileName = "GlobalGraphicSettings", menuName = "TORREBEX_GLOBAL_SETTINGS/Graphic")]
    public class GraphicSettings : BaseSettings<GraphicSettings>
    {
        #region Fields & Properties

        [Header("Anti Aliasing Settings")]
        [SerializeField] private AntiAliasingLevel _antiAliasing = AntiAliasingLevel.x4;
        /// <summary>
        /// ApplyToUnityEngine maps the enum value to an MSAA sample count; a value outside the
        /// mapped cases falls back to 0, which turns anti-aliasing off.
        /// </summary>
        public AntiAliasingLevel AntiAliasing
        {
            get => _antiAliasing;
            set
            {
                _antiAliasing = value;
                ApplySettings(this);
            }
        }

        [Header("Quality Preset Settings")]
        [SerializeField] private QualityPresetLevel _qualityPreset = QualityPresetLevel.Medium;
        /// <summary>
        /// ApplyToUnityEngine uses the integer value of this enum directly as a Unity quality level
        /// index, so the enum's order has to follow the project's quality level list.
        /// </summary>
        public QualityPresetLevel QualityPreset
        {
            get => _qualityPreset;
            set
            {
                _qualityPreset = value;
                ApplySettings(this);
            }
        }

        [Header("Shadow Settings")]
        [SerializeField] private ShadowQualityLevel _shadowQuality = ShadowQualityLevel.Low;
        
        [Header("Level of Details Settings")]
        [SerializeField] private LODLevel _lodLevel = LODLevel.Medium;
        
        /// <summary>
        /// The Range attribute only limits the inspector slider; writes from code go through the
        /// ParticlePhysicsQuantity setter, which clamps to the same 0 to 1 range.
        /// </summary>
        [Header("Particle Physics Quantity Settings")]
        [Range(0f, 1f)]
        [SerializeField] private float _particlePhysicsQuantity = 0.075f;
        
        [Header("Render Settings")]
        [SerializeField] private float _renderScale = 1f;

        [Header("V-Sync Settings")]
        [SerializeField] private bool _vSync = true;

        [Header("FPS Settings")]
        [SerializeField] private int _fpsLimit = 90;

        [Header("PC Resolution & Window Mode")]
        [SerializeField] private int _resolutionWidth = 1920;
        [SerializeField] private int _resolutionHeight = 1080;
        [SerializeField] private FullScreenMode _fullScreenMode = FullScreenMode.ExclusiveFullScreen;

        public float RenderScale
        {
            get => _renderScale;
            set
            {
                _renderScale = value;
                ApplySettings(this);
            }
        }

        // --- Shadow Properties ---
        public ShadowQualityLevel ShadowQuality
        {
            get => _shadowQuality;
            set
            {
                _shadowQuality = value;
                ApplySettings(this);
            }
        }

        /// <summary>
        /// Chosen from the stored shadow level; any value other than Low, Medium or High gives the
        /// same tuple as Low.
        /// </summary>
        public (string type, int resolution, string preset) ShadowConfig => _shadowQuality switch
        {
            ShadowQualityLevel.Low => ("Simple Shadow", 512, "Static Only"),
            ShadowQualityLevel.Medium => ("Hard Shadow", 1024, "Medium Dynamic Shadow"),
            ShadowQualityLevel.High => ("Soft Shadows", 2048, "High Dynamic Shadow"),
            _ => ("Simple Shadow", 512, "Static Only")
        };

        // --- LOD Properties ---
        public LODLevel LodLevel
        {
            get => _lodLevel;
            set
            {
                _lodLevel = value;
                ApplySettings(this);
            }
        }

        /// <summary>
        /// Chosen from the stored LOD level, with unknown levels treated as Medium;
        /// ApplyToUnityEngine reads lodBias from here, so editing the Medium row changes the
        /// default bias of 1.
        /// </summary>
        public (float lodBias, int maxLodLevel, float maxQueuedFrames) LODConfig => _lodLevel switch
        {
            LODLevel.Low => (0.5f, 2, 5f),
            LODLevel.Medium => (1f, 4, 20f),
            LODLevel.High => (1.5f, 5, 40f),
            _ => (1f, 4, 20f)
        };

        public float ParticlePhysicsQuantity
        {
            get => _particlePhysicsQuantity;
            set
            {
                _particlePhysicsQuantity = Mathf.Clamp(value, 0f, 1f);
                ApplySettings(this);
            }
        }

        /// <summary>
        /// Maps the 0 to 1 quantity linearly onto 500 to 20000 particles: 0 gives 500, 1 gives
        /// 20000, and 0.5 gives 500 + 19500 × 0.5 = 10250.
        /// </summary>
        public int MaxParticleCount => Mathf.RoundToInt(Mathf.Lerp(500f, 20000f, _particlePhysicsQuantity));

        public int ResolutionWidth
        {
            get => _resolutionWidth;
            set
            {
                _resolutionWidth = value;
                ApplySettings(this);
            }
        }

        public int ResolutionHeight
        {
            get => _resolutionHeight;
            set
            {
                _resolutionHeight = value;
                ApplySettings(this);
            }
        }

        public FullScreenMode FullScreenMode
        {
            get => _fullScreenMode;
            set
            {
                _fullScreenMode = value;
                ApplySettings(this);
            }
        }

        public bool VSync
        {
            get => _vSync;
            set
            {
                _vSync = value;
                ApplySettings(this);
            }
        }

        public int FPSLimit
        {
            get => _fpsLimit;
            set
            {
                // Any negative limit is stored as -1, which ApplyToUnityEngine passes to Unity as
                // its default frame target; for example, -30 becomes -1.
                _fpsLimit = value < 0 ? -1 : value;
                ApplySettings(this);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Restores the field defaults without calling ApplySettings, so the engine keeps its
        /// previous state until the next apply. The window mode is set to Windowed here, while the
        /// field initializer uses ExclusiveFullScreen.
        /// </summary>
        public void Reset()
        {
            _antiAliasing = AntiAliasingLevel.x4;
            _qualityPreset = QualityPresetLevel.Medium;
            _shadowQuality = ShadowQualityLevel.Low;
            _lodLevel = LODLevel.Medium;
            _particlePhysicsQuantity = 0.075f;
            _resolutionWidth = 1920;
            _resolutionHeight = 1080;
            _fullScreenMode = FullScreenMode.Windowed;
            _renderScale = 1f;
            _vSync = true;
            _fpsLimit = 90;
        }

        #endregion

        #region Private Methods

        protected override void OnSettingsChangedHandler()
        {
            ApplyToUnityEngine();
        }

        /// <summary>
        /// The order matters here: SetQualityLevel loads the chosen preset's values into
        /// QualitySettings, so the anti-aliasing, shadow and LOD bias assignments that follow
        /// override the preset instead of being overwritten by it.
        /// </summary>
        private void ApplyToUnityEngine()
        {
            // Quality Preset
            QualitySettings.SetQualityLevel((int)_qualityPreset, true);
            
            // Anti-Aliasing
            var aaValue = _antiAliasing switch
            {
                AntiAliasingLevel.Disable => 0,
                AntiAliasingLevel.x2 => 2,
                AntiAliasingLevel.x4 => 4,
                AntiAliasingLevel.x8 => 8,
                AntiAliasingLevel.x16 => 16,
                _ => 0
            };
            QualitySettings.antiAliasing = aaValue;
            
            // Shadow System
            QualitySettings.shadowResolution = _shadowQuality switch
            {
                ShadowQualityLevel.Low => ShadowResolution.Low,
                ShadowQualityLevel.Medium => ShadowResolution.Medium,
                ShadowQualityLevel.High => ShadowResolution.High,
                _ => ShadowResolution.Low
            };
            // The Low level allows only hard shadows, while Medium and High allow all shadows; the
            // shadow resolution set just above differs across all three levels.
            QualitySettings.shadows = _shadowQuality switch
            {
                ShadowQualityLevel.Low => UnityEngine.ShadowQuality.HardOnly,
                ShadowQualityLevel.Medium => UnityEngine.ShadowQuality.All,
                ShadowQualityLevel.High => UnityEngine.ShadowQuality.All,
                _ => UnityEngine.ShadowQuality.HardOnly
            };
            
            // LOD System
            QualitySettings.lodBias = LODConfig.lodBias;

            // Resolution mode
            if (Application.isPlaying)
            {
                // Resolution and window mode are pushed only while the application is playing, so
                // editing the asset outside play mode leaves the screen alone.
                Screen.SetResolution(_resolutionWidth, _resolutionHeight, _fullScreenMode);
            }

            // V-Sync & FPS
            QualitySettings.vSyncCount = _vSync ? 1 : 0;
            // With v-sync on, vSyncCount 1 paces frames to the display and the frame target is
            // reset to -1. The stored limit matters only when v-sync is off: v-sync off with a
            // limit of 90 sets targetFrameRate to 90.
            if (_vSync)
            {
                Application.targetFrameRate = -1;
            }
            else
            {
                Application.targetFrameRate = _fpsLimit < 0 ? -1 : _fpsLimit;
            }
        }

        #endregion
    }
}
