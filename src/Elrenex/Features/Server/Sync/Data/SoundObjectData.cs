using System;
using Fusion;

namespace Elrenex.Features.Server.Sync.Data
{
    /// <summary>
    /// The networked form of one sound resource entry of a Sound or sound effect component.
    /// </summary>
    [Serializable]
    public struct SoundObjectData : INetworkStruct
    {
        public NetworkString<_64> resourceId;
        public NetworkString<_128> resourceName;
        public NetworkBool isDefault;
        public NetworkBool isLooping;
    }
}
