/*
 * Holds just an on flag plus the inherited message handlers, tagging two outbound triggers and
 * three inbound handlers, with no update-setting handler.
 */
using System.Runtime.Serialization;

namespace Elrenex.Core.Component
{
    [DataContract()]
    public class Spawn : StandardComponent
    {
        [DataMember] [EditorMember] public bool isOn;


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
    }
}
