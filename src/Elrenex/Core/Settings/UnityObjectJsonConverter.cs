/*
 * Converts any Unity object to a JSON object holding its name and runtime type name. On reading,
 * it returns whatever Resources.Load finds at a path equal to the stored name.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Elrenex.Core.Settings
{
    public class UnityObjectJsonConverter : JsonConverter<UnityEngine.Object>
    {
        public override void WriteJson(JsonWriter writer, UnityEngine.Object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            // Kita simpan nama dan tipe objectnya saja
            writer.WriteStartObject();
            writer.WritePropertyName("name");
            writer.WriteValue(value.name);
            writer.WritePropertyName("type");
            writer.WriteValue(value.GetType().Name);
            writer.WriteEndObject();
        }

        public override UnityEngine.Object ReadJson(JsonReader reader, Type objectType, UnityEngine.Object existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;

            JObject obj = JObject.Load(reader);
            string objName = obj["name"]?.ToString();
            string typeName = obj["type"]?.ToString();

            // The stored type name is read, but the lookup passes no type, so it returns the asset
            // found at that path whatever its type. A null token or an empty name gives null.
            if (string.IsNullOrEmpty(objName)) return null;

            // Cari objectnya berdasarkan nama.
            return Resources.Load(objName);
        }
    }
}
