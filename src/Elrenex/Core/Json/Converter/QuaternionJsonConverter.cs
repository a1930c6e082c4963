using Newtonsoft.Json;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace Elrenex.Core.Json.Converter
{
    /// <summary>
    /// Writes a Quaternion as an object with x, y, z and w. Reading casts each value to float, so a
    /// missing key throws.
    /// </summary>
    public class QuaternionJsonConverter : JsonConverter<Quaternion>
    {
        public override void WriteJson(JsonWriter writer, Quaternion value, JsonSerializer serializer)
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

        public override Quaternion ReadJson(JsonReader reader, System.Type objectType, Quaternion existingValue, bool
            hasExistingValue, JsonSerializer serializer)
        {
            var obj = JObject.Load(reader);
            return new Quaternion((float)obj["x"], (float)obj["y"], (float)obj["z"], (float)obj["w"]);
        }
    }
}
