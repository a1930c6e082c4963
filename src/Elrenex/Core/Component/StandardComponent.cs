/*
 * Base for configurable components, giving each subclass an inbound and an outbound message
 * handler. Both are created non-null and serialized through data members and SerializeField
 * backing fields, and the class adds an overridable area-message hook.
 */
using UnityEngine;
using System.Runtime.Serialization;

namespace Elrenex.Core.Component
{
    [DataContract()]
    public abstract class StandardComponent : BaseComponent, IReceiver, IConfigableComponent, ISender
    {
        [DataMember] [EditorMember] [field: EditorMember("Inbound Message Handler")] [field: SerializeField] public InboundMessageHandler InboundMessageHandler { get; set; } = new InboundMessageHandler();
        [DataMember] [EditorMember] [field: EditorMember("Outbound Message Handler")] [field: SerializeField] public OutboundMessageHandler OutboundMessageHandler { get; set; } = new OutboundMessageHandler();

        public virtual void OnAreaMessageReceived(string message)
        {
        }
    }
}
