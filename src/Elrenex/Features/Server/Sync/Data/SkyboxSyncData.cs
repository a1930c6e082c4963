using System;
using Fusion;

namespace Elrenex.Features.Server.Sync.Data
{
    /// <summary>
    /// The networked form of one skybox entry: its resource key and whether it is the default.
    /// </summary>
    [Serializable]
    public struct SkyboxSyncData : INetworkStruct
    {
        public NetworkString<_64> key;
        public NetworkBool isDefault;
    }
}
