/*
 * A Json.NET converter that reads a JSON boolean into a Fusion NetworkBool through its implicit
 * conversion from bool; WriteJson is empty and writes nothing.
 */
using System;
using Fusion;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elrenex.Shared.JsonConverters
{
    public class NetworkBoolJsonConverter : JsonConverter<NetworkBool>
    {
        public override void WriteJson(JsonWriter writer, NetworkBool value, JsonSerializer serializer)
        {
        }

        public override NetworkBool ReadJson(JsonReader reader, Type objectType, NetworkBool existingValue,
            bool hasExistingValue, JsonSerializer serializer)
        {
            // The unboxing cast fails when the JSON value is not a boolean, such as null or a
            // string.
            var getValue = (bool)serializer.Deserialize(reader);
            NetworkBool convert = getValue;
            return convert;
        }
    }
}
