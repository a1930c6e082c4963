/*
 * A Fusion network struct holding an on flag and up to ten animation sync entries, which are kept
 * out of JSON. FusionNetworkedDataConverter handles its JSON conversion.
 */
using System;
using Fusion;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elrenex.Shared.JsonConverters;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Elrenex.Features.Server.Sync.Data
{
    [Serializable, JsonConverter(typeof(FusionNetworkedDataConverter<AnimationComponentSyncData>))]
    public struct AnimationComponentSyncData : INetworkStruct
    {
        [Networked, Capacity(10), JsonIgnore]
        public NetworkArray<AnimationSyncData> animationClips => default;

        public NetworkBool isOn;
    }
}
