using System.IO;
using UnityEngine;

namespace Elrenex.Shared.Utils
{
    /// <summary>
    /// App-wide paths, limits and the saved login flags.
    /// </summary>
    public static partial class Constant
    {
        /// <summary>Downloads folder size at which the whole download cache is purged (4 GB).</summary>
        public const long DownloadsCacheCleanupThresholdBytes = 4096L * 1024L * 1024L;

        public static string DEFAULT_SAVE_PATH => Path.Combine(Application.persistentDataPath, "Saves");

        /// <summary>Folder of the current world's unzipped layout files.</summary>
        public static string ASSET_PATH_SERVER { get; set; }

        /// <summary>
        /// Language packs shipped with the program: &lt;dir&gt;/&lt;two-letter language&gt;/Text|Images|Audios.
        /// </summary>
        public static string LocalizationDirectory => Path.Combine(Application.streamingAssetsPath, "Localization");

        /// <summary>
        /// Where LocalizationManager keeps its per-language binary caches.
        /// </summary>
        public static string LocalizationCacheDirectory => Path.Combine(Application.persistentDataPath, "LocalizationCache");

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
