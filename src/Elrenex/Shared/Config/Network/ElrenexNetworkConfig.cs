using System;
using UnityEngine;

namespace Elrenex.Shared.Config.Network
{
    /// <summary>
    /// The client's network settings asset: how it joins a Fusion session and the API tokens it sends.
    /// </summary>
    [CreateAssetMenu(menuName = "Elrenex/Network Config")]
    public class ElrenexNetworkConfig : ScriptableObject
    {
        public FusionConfig FusionConfigInfo = new FusionConfig();
        public ApiConfig ApiHelperConfig = new ApiConfig();

        [Serializable]
        public class FusionConfig
        {
            /// <summary>With isCustomConfig, the session joined instead of the "-session" argument.</summary>
            public string worldId;
            public string LobbyName;
            public bool isCustomConfig;
            /// <summary>Starts the session at once, without the region lookup and master server.</summary>
            public bool isDirectFromMyServer;
            /// <summary>The player picks the server, so the login join stops after the region lookup.</summary>
            public bool isSelectServer;
        }

        [Serializable]
        public class ApiConfig
        {
            public string Default_X_unity_token;
        }
    }
}
