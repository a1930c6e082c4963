/*
 * Converts a Unity Color to and from a JSON object with float properties r, g, b and a. Writing
 * emits them in that order, and reading loads the whole object first, so key order in the input
 * does not matter.
 */
using Newtonsoft.Json;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace Elrenex.Features.Client.StageLight
{
    public class ColorConverter : JsonConverter<Color>
    {
        public override void WriteJson(JsonWriter writer, Color value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("r");
            writer.WriteValue(value.r);
            writer.WritePropertyName("g");
            writer.WriteValue(value.g);
            writer.WritePropertyName("b");
            writer.WriteValue(value.b);
            writer.WritePropertyName("a");
            writer.WriteValue(value.a);
            writer.WriteEndObject();
        }

        public override Color ReadJson(JsonReader reader, System.Type objectType, Color existingValue, bool
            hasExistingValue, JsonSerializer serializer)
        {
            var obj = JObject.Load(reader);
            // Keys are looked up by exact, case-sensitive name, so an input using "R" supplies no
            // red channel; each token is cast straight to float.
            return new Color((float)obj["r"], (float)obj["g"], (float)obj["b"], (float)obj["a"]);
        }
    }
}
