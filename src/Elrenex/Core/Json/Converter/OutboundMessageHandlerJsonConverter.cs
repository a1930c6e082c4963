/*
 * Reads and writes OutboundMessageHandler as a plain JSON object, using a default serializer for
 * the inner conversion.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elrenex.Core.Component;

namespace Elrenex.Core.Json.Converter
{
    public class OutboundMessageHandlerJsonConverter : JsonConverter<OutboundMessageHandler>
    {
        public override OutboundMessageHandler ReadJson(JsonReader reader, Type objectType, OutboundMessageHandler existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Non-object or null JSON yields null.
            var jsonObj = serializer.Deserialize(reader) as JObject;

            // Converts with a default serializer, not the one passed in, so this converter is not
            // called again.
            var target = jsonObj?.ToObject<OutboundMessageHandler>();

            if (target is null)
            {
                return null;
            }

            return target;
        }

        public override void WriteJson(JsonWriter writer, OutboundMessageHandler value, JsonSerializer serializer)
        {
            // Written with a default serializer, not the passed-in settings.
            JObject.FromObject(value).WriteTo(writer);
        }
    }
}
