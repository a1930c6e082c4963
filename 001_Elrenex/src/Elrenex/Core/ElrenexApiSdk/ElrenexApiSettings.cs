using System;
using System.IO;
using Newtonsoft.Json;

namespace Elrenex.Core.ElrenexApiSdk
{
    /// <summary>
    /// Where the backend services answer. Read from ElrenexApiSettings.json, shipped beside the
    /// program.
    /// </summary>
    public class ElrenexApiSettings
    {
        public const string FileName = "ElrenexApiSettings.json";

        [JsonProperty("userGraphQL")] public string UserGraphQL { get; set; }
        [JsonProperty("avatarGraphQL")] public string AvatarGraphQL { get; set; }
        [JsonProperty("authGraphQL")] public string AuthGraphQL { get; set; }
        [JsonProperty("masterServerGraphQL")] public string MasterServerGraphQL { get; set; }

        /// <summary>
        /// Base of the REST paths (world playlists, resource links).
        /// </summary>
        [JsonProperty("restApi")] public string RestApi { get; set; }

        public static ElrenexApiSettings Load(string path = null)
        {
            path = path ?? Path.Combine(AppContext.BaseDirectory, FileName);
            return JsonConvert.DeserializeObject<ElrenexApiSettings>(File.ReadAllText(path));
        }
    }
}
