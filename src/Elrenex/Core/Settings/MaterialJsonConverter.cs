/*
 * Writes a Material to JSON as its name plus its shader's name when it has a shader, and reads
 * that shape back into a Material. Reading prefers an existing asset loaded from Resources under
 * the stored name. It builds a new Material from the named shader only when that load returns
 * nothing.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Elrenex.Core.Settings
{
    public class MaterialJsonConverter : JsonConverter<Material>
    {
        public override void WriteJson(JsonWriter writer, Material value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            writer.WriteStartObject();
            writer.WritePropertyName("name");
            writer.WriteValue(value.name);
            
            if (value.shader != null)
            {
                writer.WritePropertyName("shaderName");
                writer.WriteValue(value.shader.name);
            }
            
            writer.WriteEndObject();
        }

        public override Material ReadJson(JsonReader reader, Type objectType, Material existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;

            JObject obj = JObject.Load(reader);
            string materialName = obj["name"]?.ToString();
            string shaderName = obj["shaderName"]?.ToString();

            // A null token, or an object whose name is missing or empty, gives null instead of a
            // material.
            if (string.IsNullOrEmpty(materialName)) return null;

            // Step 1: Coba ambil dari Resources (Prioritas Utama)
            Material material = Resources.Load<Material>(materialName);

            if (material == null && !string.IsNullOrEmpty(shaderName))
            {
                // Step 2: Fallback - Coba cari Shader bawaan Unity atau Shader yang sudah terload di project
                Shader shader = Shader.Find(shaderName);
                if (shader != null)
                {
                    // The new material has the shader's default property values and the saved
                    // name; colors and textures are not part of the JSON, so they come from the
                    // shader defaults.
                    Material newMat = new Material(shader);
                    newMat.name = materialName;
                    material = newMat;
                }
            }

            return material;
        }
    }
}
