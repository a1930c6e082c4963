using System;
using UnityEngine;

namespace Elrenex.Core.Settings.Skybox
{
    /// <summary>
    /// The skybox material. Setting it raises no event; GlobalSettingsManager.UpdateSkyboxSetting
    /// raises the one change notification.
    /// </summary>
    [Serializable]
    [CreateAssetMenu(fileName = "GlobalSkyboxSettings", menuName = "TORREBEX_GLOBAL_SETTINGS/Skybox")]
    public class SkyboxSettings : BaseSettings<SkyboxSettings>
    {
        [SerializeField] private Material _material;

        public Material Material
        {
            get => _material;
            set => _material = value;
        }
    }
}
