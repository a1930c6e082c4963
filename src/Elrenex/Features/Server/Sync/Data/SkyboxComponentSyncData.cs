/*
 * A Fusion network struct whose only member is a fixed-capacity array of up to thirty skybox
 * entries, kept out of JSON. FusionNetworkedDataConverter handles its JSON conversion.
 */
using System;
using Fusion;
using Newtonsoft.Json;
using Elrenex.Shared.JsonConverters;

namespace Elrenex.Features.Server.Sync.Data
{
    [Serializable, JsonConverter(typeof(FusionNetworkedDataConverter<SkyboxComponentSyncData>))]
    public struct SkyboxComponentSyncData : INetworkStruct
    {
        [Networked, Capacity(30), JsonIgnore]
        public NetworkArray<SkyboxSyncData> skyboxSyncDatas => default;
    }
}
