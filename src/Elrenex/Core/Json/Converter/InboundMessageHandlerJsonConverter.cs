/*
 * Reads and writes InboundMessageHandler as a plain JSON object. After reading, it links each
 * record back to its handler, because that link is not stored in JSON.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elrenex.Core.Component;
using Debug = UnityEngine.Debug;

namespace Elrenex.Core.Json.Converter
{
    public class InboundMessageHandlerJsonConverter : JsonConverter<InboundMessageHandler>
    {
        public override InboundMessageHandler ReadJson(JsonReader reader, Type objectType, InboundMessageHandler existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // A null token or any non-object JSON value gives null here, and the method returns
            // null.
            var jsonObj = serializer.Deserialize(reader) as JObject;

            // ToObject uses a default serializer rather than the one passed in, so this converter
            // is not entered again for the same object.
            var target = jsonObj?.ToObject<InboundMessageHandler>();

            if (target is null)
            {
                return null;
            }

            // Restores the back-link that JsonIgnore left unset on each record.
            foreach (var record in target.Records)
            {
                record.Target = target;
            }

            return target;
        }

        public override void WriteJson(JsonWriter writer, InboundMessageHandler value, JsonSerializer serializer)
        {
            // Written with a default serializer; the ignored Target field keeps the output free of
            // loops.
            JObject.FromObject(value).WriteTo(writer);
        }
    }
}
