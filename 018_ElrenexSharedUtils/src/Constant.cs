using System.IO;
using UnityEngine;

namespace Elrenex.Shared.Utils
{
    /// <summary>
    /// App-wide paths, limits and the saved login flags.
    /// </summary>
    public static class Constant
    {
        /// <summary>Downloads folder size at which the whole download cache is purged (4 GB).</summary>
        public const long DownloadsCacheCleanupThresholdBytes = 4096L * 1024L * 1024L;

        public static string DEFAULT_SAVE_PATH => Path.Combine(Application.persistentDataPath, "Saves");

        /// <summary>Folder of the current world's unzipped layout files.</summary>
        public static string ASSET_PATH_SERVER { get; set; }

        public static void SetIsAutoLogin(bool value)
        {
            PlayerPrefs.SetInt("IsAutoLogin", value ? 1 : 0);
        }

        public static void SetActivePlayIntro(bool value)
        {
            PlayerPrefs.SetInt("ActivePlayIntro", value ? 1 : 0);
        }

        public static void SetDeviceByCodeId(string value)
        {
            PlayerPrefs.SetString("DeviceByCodeId", value);
        }
    }
}
