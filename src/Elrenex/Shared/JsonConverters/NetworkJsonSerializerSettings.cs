/*
 * Shared Json.NET settings for reading Fusion network types: reference loops are ignored, and
 * converters are registered for NetworkBool and for NetworkString at five fixed capacities.
 */
using System.Collections.Generic;
using Fusion;
using Newtonsoft.Json;

namespace Elrenex.Shared.JsonConverters
{
    public static class NetworkJsonSerializerSettings
    {
        /// <summary>
        /// Default returns this same instance, so any change to its converters or options is seen
        /// by every caller.
        /// </summary>
        public static JsonSerializerSettings _defaultInstance = new JsonSerializerSettings()
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Converters = new List<JsonConverter>()
            {
                new NetworkBoolJsonConverter(),
                new NetworkStringJsonConverter<_16>(),
                new NetworkStringJsonConverter<_32>(),
                new NetworkStringJsonConverter<_64>(),
                new NetworkStringJsonConverter<_128>(),
                new NetworkStringJsonConverter<_512>()
            }
        };

        public static JsonSerializerSettings Default {
            get => _defaultInstance;
        }
    }
}
