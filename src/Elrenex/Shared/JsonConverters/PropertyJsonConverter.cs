/*
 * A Json.NET converter claimed only for KeyValuePair<string, Dictionary<string, object>>. On read
 * it takes a JSON object whose property names are type names and deserializes each value as the
 * type resolved from its name. CanWrite is false, so it is not used for writing.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elrenex.Shared.Utils;
using UnityEngine;

namespace Elrenex.Shared.JsonConverters
{
    public class PropertyJsonConverter : JsonConverter
    {
        /// <summary>
        /// Only the exact closed type qualifies; for example, KeyValuePair&lt;string, object&gt; or
        /// a bare Dictionary&lt;string, object&gt; returns false.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            if (!objectType.IsGenericType ||
                objectType.GetGenericTypeDefinition() != typeof(KeyValuePair<,>))
            {
                return false;
            }

            var keyType = objectType.GetGenericArguments()[0];
            var valueType = objectType.GetGenericArguments()[1];

            return keyType == typeof(string)
                   && valueType == typeof(Dictionary<string, object>);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // JObject.Load needs the reader to sit on a JSON object and throws for any other
            // token.
            var obj = JObject.Load(reader);
            var propertiesRawData = obj.ToObject<Dictionary<string,object>>();
            
            // Each property name is treated as a full type name and its value as raw data for that
            // type.
            foreach (var (typeFullName, rawValue) in propertiesRawData)
            {
                var type = SvTimelineUtil.ResolveExposableType(typeFullName);

                switch (type)
                {
                    // Transform entries are skipped and never deserialized.
                    case var _ when type == typeof(Transform):
                        break;

                    default:
                        // Every other type is deserialized twice from the value's ToString text,
                        // first with the app-wide settings and then with Json.NET defaults.
                        JsonConvert.DeserializeObject(rawValue.ToString(), type, Core.Json.Converter.AppJsonSerializerSettings.Default);
                        JsonConvert.DeserializeObject(rawValue.ToString(), type);
                        break;
                }
            }
            // ReadJson returns null for every input.
            return null;
        }

        /// <summary>
        /// Because CanWrite is false, Json.NET does not call WriteJson and writes the pair with its
        /// default handling.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson([NotNull] JsonWriter writer, [CanBeNull] object value,
            [NotNull] JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
