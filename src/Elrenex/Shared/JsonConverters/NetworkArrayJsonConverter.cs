/*
 * A Json.NET converter that only reads: it fills a Fusion NetworkArray element by element from a
 * JSON array. Writing throws NotImplementedException.
 */
using System;
using Fusion;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Elrenex.Shared.JsonConverters
{
    public class NetworkArrayJsonConverter<T> : JsonConverter<NetworkArray<T>>
    {
        public override void WriteJson(JsonWriter writer, NetworkArray<T> value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public override NetworkArray<T> ReadJson(JsonReader reader, Type objectType, NetworkArray<T> existingValue,
            bool hasExistingValue, JsonSerializer serializer)
        {
            // The untyped Deserialize returns a token, and the cast throws if the JSON is not an
            // array.
            JArray jArray = (JArray)serializer.Deserialize(reader);

            for (int i = 0; i < jArray.Count; i++)
            {
                var value = jArray[i].ToObject<T>();
                // Every converted element is logged to the Unity console.
                Debug.Log(value);

                // Each element is converted to T on its own and stored at the same index in
                // existingValue, which is then returned.
                existingValue.Set(i, value);
            }

            return existingValue;
        }
    }
}
