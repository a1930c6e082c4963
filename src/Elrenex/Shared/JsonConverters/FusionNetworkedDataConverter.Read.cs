using System;
using System.Reflection;
using Fusion;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elrenex.Shared.JsonConverters
{
    public partial class FusionNetworkedDataConverter<T>
    {
        /// <summary>
        /// Fills a new T from a component JSON object: each public field that is not JsonIgnore
        /// from the key of the same name (case ignored) with the shared network settings, then each
        /// [Networked] NetworkArray property from the JSON array of the same name.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObj = JObject.Load(reader);
            var target = new T();
            // The network settings carry the NetworkBool and NetworkString converters; T itself is
            // never read through them, so this converter is not entered again.
            var networkSerializer = JsonSerializer.Create(NetworkJsonSerializerSettings.Default);

            object boxed = target;
            foreach (var field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.IsDefined(typeof(JsonIgnoreAttribute)) ||
                    !jObj.TryGetValue(field.Name, StringComparison.OrdinalIgnoreCase, out var token)) continue;
                field.SetValue(boxed, token.ToObject(field.FieldType, networkSerializer));
            }
            target = (T)boxed;

            foreach (var property in typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                var type = property.PropertyType;
                if (!property.IsDefined(typeof(NetworkedAttribute)) || !type.IsGenericType ||
                    type.GetGenericTypeDefinition() != typeof(NetworkArray<>)) continue;
                // Without Fusion's weaver a [Networked] property has no storage (Length 0), so
                // there is nowhere to copy the elements and the array is skipped.
                if ((int)type.GetProperty("Length").GetValue(property.GetValue(target)) == 0) continue;
                ParseJarrayWithType(ref target, property,
                    jObj.GetValue(property.Name, StringComparison.OrdinalIgnoreCase) as JArray, type.GetGenericArguments()[0]);
            }

            return target;
        }
    }
}
