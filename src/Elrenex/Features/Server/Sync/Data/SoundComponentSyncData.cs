/*
 * A Fusion network struct for a sound component. It holds up to six sound resources, which are
 * kept out of JSON, plus on, play and public flags and a float volume.
 */
using System;
using Fusion;
using Newtonsoft.Json;
using Elrenex.Shared.JsonConverters;

namespace Elrenex.Features.Server.Sync.Data
{
    [Serializable, JsonConverter(typeof(FusionNetworkedDataConverter<SoundComponentSyncData>))]
    public struct SoundComponentSyncData : INetworkStruct
    {
        [Networked, Capacity(6), JsonIgnore] public NetworkArray<SoundObjectData> resources => default;

        public NetworkBool isOn;
        public float volume;
        public NetworkBool isPlay;
        public NetworkBool isPublic;
    }
}
