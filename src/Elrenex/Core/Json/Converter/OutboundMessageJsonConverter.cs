/*
 * Reads and writes OutboundMessage as a plain JSON object, using a default serializer for the
 * conversion.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elrenex.Core.Component; 

namespace Elrenex.Core.Json.Converter
{
    public class OutboundMessageJsonConverter : JsonConverter<OutboundMessage>
    {
        public override OutboundMessage ReadJson(JsonReader reader, Type objectType, OutboundMessage existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Returns null for a null token or a non-object value.
            var jsonObj = serializer.Deserialize(reader) as JObject;

            // Converting without the passed-in serializer keeps this converter from being entered
            // again.
            var target = jsonObj?.ToObject<OutboundMessage>();

            if (target is null)
            {
                return null;
            }

            return target;
        }

        public override void WriteJson(JsonWriter writer, OutboundMessage value, JsonSerializer serializer)
        {
            // Output uses a default serializer, not AppJsonSerializerSettings.
            JObject.FromObject(value).WriteTo(writer);
        }
    }
}
