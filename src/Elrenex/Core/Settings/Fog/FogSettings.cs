/*
 * Settings asset for scene fog, holding its on switch, density, start and end distance. Each
 * setter stores the value and then hands the asset to ApplySettings.
 */
using System;
using UnityEngine;

namespace Elrenex.Core.Settings.Fog
{
    [Serializable]
    [CreateAssetMenu(fileName = "GlobalFogSettings", menuName = "TORREBEX_GLOBAL_SETTINGS/Fog")]
    public class FogSettings : BaseSettings<FogSettings>
    {
        [SerializeField] private bool _isUseFog;
        /// <summary>
        /// Range only limits the inspector slider; the FogDensity setter clamps on its own.
        /// </summary>
        [Range(0f, 1f)] [SerializeField] private float _fogDensity = 0.01f;
        [SerializeField] private float _fogStart;
        [SerializeField] private float _fogEnd = 300f;

        public bool IsUseFog
        {
            get => _isUseFog;
            set { _isUseFog = value; ApplySettings(this); }
        }

        public float FogDensity
        {
            get => _fogDensity;
            // A value of 1.5 is stored as 1, and -0.2 is stored as 0.
            set { _fogDensity = Mathf.Clamp01(value); ApplySettings(this); }
        }

        public float FogStart
        {
            get => _fogStart;
            // Start and end are not checked against each other.
            set { _fogStart = value; ApplySettings(this); }
        }

        public float FogEnd
        {
            get => _fogEnd;
            set { _fogEnd = value; ApplySettings(this); }
        }
    }
}
