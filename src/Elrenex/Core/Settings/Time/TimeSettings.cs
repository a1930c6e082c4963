/*
 * Keeps a day cycle as a day length and a current time, and derives IntensityFactor from them in
 * Recalculate. Recalculate runs when CurrentTime is set and from the overridden change hook.
 */
using System;
using UnityEngine;

namespace Elrenex.Core.Settings.Time
{
    [Serializable]
    [CreateAssetMenu(fileName = "GlobalTimeSettings", menuName = "TORREBEX_GLOBAL_SETTINGS/Time")]
    public class TimeSettings : BaseSettings<TimeSettings>
    {
        [SerializeField] private float _dayLength = 120f;
        [SerializeField] private bool _isDynamic;
        [SerializeField] private float _currentTime;

        public float IntensityFactor; // 0 = midnight, 1 = noon

        public bool IsDynamic
        {
            get => _isDynamic;
            set
            {
                _isDynamic = value;
                ApplySettings(this);
            }
        }

        public float DayLength
        {
            get => _dayLength;
            set
            {
                _dayLength = value;
                ApplySettings(this);
            }
        }

        public float CurrentTime
        {
            get => _currentTime;
            set
            {
                _currentTime = value;
                // The factor is recalculated before ApplySettings, so it already matches the new
                // time while the apply call runs.
                Recalculate();
                ApplySettings(this);
            }
        }

        public override void ApplySettings(TimeSettings newSettings)
        {
            base.ApplySettings(newSettings);
        }

        protected override void OnSettingsChangedHandler()
        {
            Recalculate();
        }

        /// <summary>
        /// Maps the time onto a triangle wave over one day. With a day length of 120 and a time of
        /// 150, Repeat gives 30, t is 0.25, and the factor is 1 - |0.5 - 1| = 0.5; t = 0.5 gives 1.
        /// The length has a floor of 0.01, so a zero or negative day length cannot divide by zero.
        /// </summary>
        public void Recalculate()
        {
            float len = Mathf.Max(0.01f, _dayLength);
            float t = Mathf.Repeat(_currentTime, len) / len;

            IntensityFactor = 1f - Mathf.Abs(2f * t - 1f);
        }
    }
}
