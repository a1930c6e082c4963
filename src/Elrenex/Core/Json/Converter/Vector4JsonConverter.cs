using Newtonsoft.Json;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace Elrenex.Core.Json.Converter
{
    /// <summary>
    /// Writes a Vector4 as an object with x, y, z and w. Reading casts each value to float, so a
    /// missing key throws.
    /// </summary>
    public class Vector4JsonConverter : JsonConverter<Vector4>
    {
        public override void WriteJson(JsonWriter writer, Vector4 value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(value.x);
            writer.WritePropertyName("y");
            writer.WriteValue(value.y);
            writer.WritePropertyName("z");
            writer.WriteValue(value.z);
            writer.WritePropertyName("w");
            writer.WriteValue(value.w);
            writer.WriteEndObject();
        }

        public override Vector4 ReadJson(JsonReader reader, System.Type objectType, Vector4 existingValue, bool
            hasExistingValue, JsonSerializer serializer)
        {
            var obj = JObject.Load(reader);
            return new Vector4((float)obj["x"], (float)obj["y"], (float)obj["z"], (float)obj["w"]);
        }
    }
}
