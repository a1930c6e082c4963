using System.IO;
using UnityEngine;

namespace Elrenex.Shared.Utils
{
    public static partial class Constant
    {
        /// <summary>
        /// Language packs shipped with the program: &lt;dir&gt;/&lt;two-letter language&gt;/Text|Images|Audios.
        /// </summary>
        public static string LocalizationDirectory => Path.Combine(Application.streamingAssetsPath, "Localization");

        /// <summary>
        /// Where LocalizationManager keeps its per-language binary caches.
        /// </summary>
        public static string LocalizationCacheDirectory => Path.Combine(Application.persistentDataPath, "LocalizationCache");
    }
}
