/*
 * Keeps a stream source as a type string and an id, with an on flag, the standard outbound
 * triggers and three inbound handlers. A further inbound handler takes a new source type and id as
 * arguments.
 */
using System.Runtime.Serialization;

namespace Elrenex.Core.Component
{
    [DataContract()]
    public class StreamObject : StandardComponent
    {
        [DataMember] [EditorMember] public bool isOn;
        [DataMember] [EditorMember] public string sourceType; // "Video", "PDF", "RTSP"
        [DataMember] [EditorMember] public string sourceId;

        [OutboundMessageTrigger]
        public void OnEventStart() { }

        [OutboundMessageTrigger]
        public void OnEventStop() { }

        [InboundMessageHandlerAttribute]
        public void OnTriggerStart() { }

        [InboundMessageHandlerAttribute]
        public void OnTriggerStop() { }

        [InboundMessageHandlerAttribute]
        public void OnTriggerReset() { }

        [InboundMessageHandlerAttribute]
        public void OnUpdateSource(string sourceType, string sourceId)
        {
        }

    }

}
