/*
 * A Fusion network struct for sound effects, holding up to thirty sound entries that are kept out
 * of JSON, along with on, play-on-start and public flags.
 */
using System;
using Fusion;
using Newtonsoft.Json;
using Elrenex.Shared.JsonConverters;

namespace Elrenex.Features.Server.Sync.Data
{
    [Serializable, JsonConverter(typeof(FusionNetworkedDataConverter<SoundEffectComponentSyncData>))]
    public struct SoundEffectComponentSyncData : INetworkStruct
    {
        [Networked, Capacity(30), JsonIgnore]
        public NetworkArray<SoundObjectData> soundData => default;

        public Fusion.NetworkBool isOn;

        /// <summary>
        /// Volume is an int here, while SoundComponentSyncData uses a float.
        /// </summary>
        public int volume;
        public NetworkBool isPlayOnStart;
        public NetworkBool isPublic;
    }
}
