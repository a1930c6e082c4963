/*
 * Converts Mode objects to and from a JSON object that carries an "@type" name, one effect-name
 * property for that subclass, and an optional nested "settingsAsset". ReadJson loads the whole
 * object, builds the subclass named by "@type", then sets its effect enum from the matching key.
 * It then rebuilds the settings from their EffectType and sub-type keys, starting from a default
 * instance and filling in the remaining fields. WriteJson writes the same keys, in that order, and
 * passes the settings to the serializer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Elrenex.Features.Client.StageLight
{
    public class ModeJsonConverter : JsonConverter<Mode>
    {
        public override Mode ReadJson(JsonReader reader, Type objectType, Mode existingValue, bool hasExistingValue,
            JsonSerializer serializer)
        {
            // A JSON null maps to a null Mode here, since JObject.Load expects an object token at
            // this point.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            var jsonObject = JObject.Load(reader);
            // The names accepted below come from nameof on the classes, while WriteJson writes
            // string literals, so both must stay equal for a Mode to read back. A missing "@type"
            // gives null and reaches the throwing arm.
            string typeName = jsonObject["@type"]?.ToString();

            // An unknown or missing @type throws, unlike the settings, which fall back to null.
            Mode mode = typeName switch
            {
                nameof(ModeMotion) => new ModeMotion(),
                nameof(ModeColor) => new ModeColor(),
                nameof(ModeIntensity) => new ModeIntensity(),
                nameof(ModeVfx) => new ModeVfx(),
                _ => throw new JsonSerializationException("Unknown Mode type: " + typeName)
            };

            // An unparsable effect name leaves the field at the new instance's default.
            if (mode is ModeMotion motionMode)
            {
                // Enum.TryParse here is case-sensitive and also accepts numeric strings, so "3"
                // sets the enum to 3 even when no member has that value. A missing key passes null
                // and fails.
                if (Enum.TryParse(jsonObject["motionEffect"]?.ToString(), out MotionEffectType motionEffectType))
                {
                    motionMode.motionEffect = motionEffectType;
                }
            }
            else if (mode is ModeColor colorMode)
            {
                if (Enum.TryParse(jsonObject["colorEffect"]?.ToString(), out ColorEffectType colorEffectType))
                {
                    colorMode.colorEffect = colorEffectType;
                }
            }
            else if (mode is ModeIntensity intensityMode)
            {
                if (Enum.TryParse(jsonObject["intensityEffect"]?.ToString(), out IntensityEffectType intensityEffectType))
                {
                    intensityMode.intensityEffect = intensityEffectType;
                }
            }
            else if (mode is ModeVfx vfxMode)
            {
                if (Enum.TryParse(jsonObject["vfxEffect"]?.ToString(), out VfxEffectType vfxEffectType))
                {
                    vfxMode.vfxEffect = vfxEffectType;
                }
            }
            // The settings are rebuilt here rather than through the serializer, using the same
            // discriminator rules as EffectSettingsJsonConverter. Failures leave settingsAsset
            // unset.
            var settingsObj = jsonObject["settingsAsset"] as JObject;
            // A missing or non-object "settingsAsset" makes the cast give null, so the block is
            // skipped and settingsAsset keeps whatever the new instance holds.
            if (settingsObj != null)
            {
                // The mode is returned with its effect already set even though its settings are
                // dropped.
                if (!Enum.TryParse(settingsObj["EffectType"]?.ToString(), out EffectType effectType))
                {
                    return mode;
                }
                var settings = effectType switch
                {
                    EffectType.MotionEffectType when Enum.TryParse(settingsObj["MotionEffectType"]?.ToString(), out MotionEffectType motionType) =>
                        EffectSettings.CreateDefault(motionType),
                    EffectType.ColorEffectType when Enum.TryParse(settingsObj["ColorEffectType"]?.ToString(), out ColorEffectType colorType) =>
                        EffectSettings.CreateDefault(colorType),
                    EffectType.IntensityEffectType when Enum.TryParse(settingsObj["IntensityEffectType"]?.ToString(), out IntensityEffectType intensityType) =>
                        EffectSettings.CreateDefault(intensityType),
                    EffectType.VfxEffectType when Enum.TryParse(settingsObj["VfxEffectType"]?.ToString(), out VfxEffectType vfxType) =>
                        EffectSettings.CreateDefault(vfxType),
                    _ => null
                };
                if (settings != null)
                {
                    // Fields absent from settingsObj keep their CreateDefault values. The settings
                    // are assigned to the mode only after they are filled.
                    serializer.Populate(settingsObj.CreateReader(), settings);
                    mode.settingsAsset = settings;
                }
            }

            return mode;
        }

        /// <summary>
        /// ReadJson looks properties up by key, so the order written here does not matter to it.
        /// </summary>
        public override void WriteJson(JsonWriter writer, Mode value, JsonSerializer serializer)
        {
            writer.WriteStartObject();

            // Any other subclass is written as "Mode", which ReadJson rejects, so it does not
            // round-trip.
            string typeName = value switch
            {
                ModeMotion _ => "ModeMotion",
                ModeColor _ => "ModeColor",
                ModeIntensity _ => "ModeIntensity",
                ModeVfx _ => "ModeVfx",
                _ => "Mode"
            };
            writer.WritePropertyName("@type");
            writer.WriteValue(typeName);

            // A base Mode or other subclass gets no effect property, only "@type" and possibly
            // settings.
            switch (value)
            {
                case ModeMotion motionMode:
                    writer.WritePropertyName("motionEffect");
                    writer.WriteValue(motionMode.motionEffect.ToString());
                    break;
                case ModeColor colorMode:
                    writer.WritePropertyName("colorEffect");
                    writer.WriteValue(colorMode.colorEffect.ToString());
                    break;
                case ModeIntensity intensityMode:
                    writer.WritePropertyName("intensityEffect");
                    writer.WriteValue(intensityMode.intensityEffect.ToString());
                    break;
                case ModeVfx vfxMode:
                    writer.WritePropertyName("vfxEffect");
                    writer.WriteValue(vfxMode.vfxEffect.ToString());
                    break;
            }

            // A null settingsAsset omits the key entirely, and ReadJson then leaves the field
            // unset.
            if (value.settingsAsset != null)
            {
                writer.WritePropertyName("settingsAsset");
                // Goes through the serializer, so a registered EffectSettingsJsonConverter
                // controls the nested shape.
                serializer.Serialize(writer, value.settingsAsset);
            }

            writer.WriteEndObject();
        }
    }
}
