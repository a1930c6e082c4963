/*
 * Holds the VR tracking and body options: eye and finger tracking toggles, standing or seated
 * mode, a calibration factor and the player's height. Setters store the value, clamping
 * calibration and height, and then call the base class's ApplySettings with this object. Reset
 * restores the defaults without applying them.
 */
using System;
using UnityEngine;

namespace Elrenex.Core.Settings
{
    [Serializable]
    [CreateAssetMenu(fileName = "GlobalTrackingIKSettings", menuName = "TORREBEX_GLOBAL_SETTINGS/TrackingIK")]
    public class TrackingIKSettings : BaseSettings<TrackingIKSettings>
    {
        #region Fields & Properties
        
        [Header("Tracking Settings")]
        [SerializeField] private bool _eyeTracking = true;
        public bool EyeTracking
        {
            get => _eyeTracking;
            set
            {
                _eyeTracking = value;
                ApplySettings(this);
            }
        }
        
        [SerializeField] private bool _fingerTracking = true;
        public bool FingerTracking
        {
            get => _fingerTracking;
            set
            {
                _fingerTracking = value;
                ApplySettings(this);
            }
        }
        
        [SerializeField] private VRMode vrMode;
        
        [Range(0.0f, 1.0f)]
        [SerializeField] private float calibration = 1f;
        public float Calibration
        {
            get => calibration;
            set
            {
                calibration = Mathf.Clamp01(value);
                ApplySettings(this);
            }
        }
        
        [Range(1.2f, 2.2f)]
        [SerializeField] private float height = 1.7f;
        public float Height
        {
            get => height;
            set
            {
                // The clamp repeats the Range limits in code because the attribute only constrains
                // the inspector; for example, 2.5 is stored as 2.2 and 1.0 as 1.2.
                height = Mathf.Clamp(value, 1.2f, 2.2f);
                ApplySettings(this);
            }
        }
        
        public VRMode CurrentVRMode
        {
            get => vrMode;
            set
            {
                vrMode = value;
                ApplySettings(this);
            }
        }
        
        /// <summary>
        /// StandingMode is the first member, so it is the default for an unassigned field and the
        /// value Reset restores.
        /// </summary>
        public enum VRMode
        {
            StandingMode,
            SeatedMode
        }
        
        #endregion

        #region Public Methods
        
        public void Reset()
        {
            _eyeTracking = true;
            _fingerTracking = true;
            calibration = 1f;
            height = 1.7f;
            vrMode = VRMode.StandingMode;
        }
        
        #endregion
    }
}
