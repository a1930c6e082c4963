/*
 * A Json.NET converter that only reads Fusion NetworkString<T>: the token is read as a plain
 * string and converted implicitly to the fixed-capacity type. Writing throws.
 */
using System;
using Fusion;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Elrenex.Shared.JsonConverters
{
    public class NetworkStringJsonConverter<T> : JsonConverter<Fusion.NetworkString<T>> where T : unmanaged, IFixedStorage
    {
        public override void WriteJson(JsonWriter writer, NetworkString<T> value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public override NetworkString<T> ReadJson(JsonReader reader, Type objectType, NetworkString<T> existingValue,
            bool hasExistingValue, JsonSerializer serializer)
        {
            // Deserialize with no target type returns the token's string value, and the return
            // converts it implicitly into NetworkString<T>.
            var result = (string)serializer.Deserialize(reader);
            return result;
        }
    }
}
