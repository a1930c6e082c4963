/*
 * Stores the chosen language, country and timezone as a settings asset. Each setter writes its
 * backing field and then calls the base class's ApplySettings with this object.
 */
using System;
using Elrenex.Core.Localization.Runtime;
using UnityEngine;

namespace Elrenex.Core.Settings
{
    [Serializable]
    [CreateAssetMenu(fileName = "GlobalLocationSettings", menuName = "TORREBEX_GLOBAL_SETTINGS/Location")]
    public class LocationSettings : BaseSettings<LocationSettings>
    {
        #region Fields & Properties
        
        [Header("Location Settings")]
        [SerializeField] private CultureCodes _language;
        public CultureCodes Language
        {
            get => _language;
            set
            {
                _language = value;
                ApplySettings(this);
            }
        }
        
        /// <summary>
        /// Country and Timezone have no Header of their own, so the inspector shows them under the
        /// Location Settings header above.
        /// </summary>
        [SerializeField] private CountryType _country;
        public CountryType Country
        {
            get => _country;
            set
            {
                _country = value;
                ApplySettings(this);
            }
        }
        
        [SerializeField] private TimezoneType _timezone;
        public TimezoneType Timezone
        {
            get => _timezone;
            set
            {
                _timezone = value;
                ApplySettings(this);
            }
        }

        #endregion

        #region Public Methods

        public void LoadFromProfile()
        {
        }
        
        #endregion
    }
}
