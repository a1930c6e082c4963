/*
 * Converts a Unity Vector3 to and from a JSON object with float properties x, y and z. Reading
 * loads the whole object first, so key order in the input does not matter.
 */
using Newtonsoft.Json;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace Elrenex.Features.Client.StageLight
{
    public class Vector3Converter : JsonConverter<Vector3>
    {
        public override void WriteJson(JsonWriter writer, Vector3 value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(value.x);
            writer.WritePropertyName("y");
            writer.WriteValue(value.y);
            writer.WritePropertyName("z");
            writer.WriteValue(value.z);
            writer.WriteEndObject();
        }

        public override Vector3 ReadJson(JsonReader reader, System.Type objectType, Vector3 existingValue, bool
            hasExistingValue, JsonSerializer serializer)
        {
            var obj = JObject.Load(reader);
            // Keys are matched by exact, case-sensitive name, so "X" would not supply the x
            // component.
            return new Vector3((float)obj["x"], (float)obj["y"], (float)obj["z"]);
        }
    }
}
