using System;
using Fusion;

namespace Elrenex.Features.Server.Sync.Data
{
    /// <summary>
    /// The networked form of one animation clip entry of an Animation component.
    /// </summary>
    [Serializable]
    public struct AnimationSyncData : INetworkStruct
    {
        public NetworkString<_64> resourceId;
        public NetworkString<_64> animationClipName;
        public float animationSpeed;
        public NetworkBool isDefault;
    }
}
