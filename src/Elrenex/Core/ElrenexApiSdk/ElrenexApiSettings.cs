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
        [JsonProperty("worldGraphQL")] public string WorldGraphQL { get; set; }
        [JsonProperty("interactionGraphQL")] public string InteractionGraphQL { get; set; }

        /// <summary>
        /// The profile service: world invitations and friend requests.
        /// </summary>
        [JsonProperty("profileGraphQL")] public string ProfileGraphQL { get; set; }

        /// <summary>
        /// The notification websocket.
        /// </summary>
        [JsonProperty("webSocket")] public string WebSocket { get; set; }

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
