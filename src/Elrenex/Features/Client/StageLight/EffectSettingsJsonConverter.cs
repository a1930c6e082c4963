/*
 * Serializes the EffectSettings family so that the concrete class survives a round trip. Writing
 * emits an EffectType name and the matching sub-type name, then every public instance field of the
 * runtime type. Reading uses those two names to build a default instance of the right settings
 * class, then fills in whatever other fields the JSON carries. The discriminator names written by
 * WriteJson are exactly what ReadJson parses, so the two must change together.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;

namespace Elrenex.Features.Client.StageLight
{
    public class EffectSettingsJsonConverter : JsonConverter<EffectSettings>
    {
        public override EffectSettings ReadJson(JsonReader reader, Type objectType, EffectSettings existingValue, bool hasExistingValue,
            JsonSerializer serializer)
        {
            // A JSON null reads back as a null settings reference rather than an empty object.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            var jsonObject = JObject.Load(reader);
            // Enum.TryParse here is case-sensitive and also accepts numeric strings; a missing or
            // unrecognized EffectType makes the whole object read as null.
            if (!Enum.TryParse(jsonObject["EffectType"]?.ToString(), out EffectType effectType))
            {
                return null;
            }
            // Only the sub-type property belonging to the chosen category is consulted. If it is
            // absent or unparseable the guard fails, the discard arm is taken and the result is
            // null.
            var settings = effectType switch
            {
                EffectType.MotionEffectType when Enum.TryParse(jsonObject["MotionEffectType"]?.ToString(),
                        out MotionEffectType motionType) =>
                    EffectSettings.CreateDefault(motionType),
                EffectType.ColorEffectType when Enum.TryParse(jsonObject["ColorEffectType"]?.ToString(),
                        out ColorEffectType colorType) =>
                    EffectSettings.CreateDefault(colorType),
                EffectType.IntensityEffectType when Enum.TryParse(jsonObject["IntensityEffectType"]?.ToString(),
                        out IntensityEffectType intensityType) =>
                    EffectSettings.CreateDefault(intensityType),
                EffectType.VfxEffectType when Enum.TryParse(jsonObject["VfxEffectType"]?.ToString(),
                        out VfxEffectType vfxType) =>
                    EffectSettings.CreateDefault(vfxType),
                _ => null
            };
            if (settings != null)
            {
                // Populate reads the same JObject again through a fresh reader and sets only the
                // members present in it, so anything missing from the JSON keeps the value
                // CreateDefault gave it.
                serializer.Populate(jsonObject.CreateReader(), settings);
            }
            return settings;
        }

        public override void WriteJson(JsonWriter writer, EffectSettings value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("EffectType");
            writer.WriteValue(value.EffectType.ToString());
            switch (value.EffectType)
            {
                case EffectType.MotionEffectType:
                    writer.WritePropertyName("MotionEffectType");
                    writer.WriteValue(value.MotionEffectType.ToString());
                    break;
                case EffectType.ColorEffectType:
                    writer.WritePropertyName("ColorEffectType");
                    writer.WriteValue(value.ColorEffectType.ToString());
                    break;
                case EffectType.IntensityEffectType:
                    writer.WritePropertyName("IntensityEffectType");
                    writer.WriteValue(value.IntensityEffectType.ToString());
                    break;
                case EffectType.VfxEffectType:
                    writer.WritePropertyName("VfxEffectType");
                    writer.WriteValue(value.VfxEffectType.ToString());
                    break;
            }

            // Reflecting on the runtime type means fields declared on subclasses are written too;
            // properties are not, because only fields are enumerated.
            var fields = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            foreach (var field in fields)
            {
                string fieldName = field.Name;
                // Any field whose name contains "EffectType" is skipped, so the discriminators
                // written above are not emitted a second time; the equality test is already
                // covered by the Contains test.
                if (fieldName == "EffectType" || fieldName.Contains("EffectType")) continue;

                writer.WritePropertyName(fieldName);
                var fieldValue = field.GetValue(value);
                // Field values go through the serializer, so nested values such as Color or
                // Vector3 are written by whatever converters that serializer has registered.
                serializer.Serialize(writer, fieldValue);
            }

            writer.WriteEndObject();
        }
    }
}
