using Newtonsoft.Json;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace Elrenex.Core.Json.Converter
{
    /// <summary>
    /// Writes a Vector2 as an object with x and y. Reading casts each value to float, so a missing
    /// key throws.
    /// </summary>
    public class Vector2JsonConverter : JsonConverter<Vector2>
    {
        public override void WriteJson(JsonWriter writer, Vector2 value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(value.x);
            writer.WritePropertyName("y");
            writer.WriteValue(value.y);
            writer.WriteEndObject();
        }

        public override Vector2 ReadJson(JsonReader reader, System.Type objectType, Vector2 existingValue, bool
            hasExistingValue, JsonSerializer serializer)
        {
            var obj = JObject.Load(reader);
            return new Vector2((float)obj["x"], (float)obj["y"]);
        }
    }
}
