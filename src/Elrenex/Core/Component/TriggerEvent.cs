/*
 * Describes a trigger zone as serialized editor members: an event type, a centre with box and
 * sphere sizes, and a tag list. It marks two methods as outbound triggers and handles no inbound
 * messages.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace Elrenex.Core.Component
{
    [DataContract()]
    public class TriggerEvent : StandardComponent
    {
        [DataMember] [EditorMember] public bool isOn;
        [DataMember] [EditorMember] public TriggerEventType triggerEventType;
        [DataMember] [EditorMember] public Vector3 centerPosition;
        [DataMember] [EditorMember] public Vector3 boxBoundSize;
        [DataMember] [EditorMember] public float sphereBoundSize;
        [DataMember] [EditorMember] public List<string> tags = new List<string>();

        [OutboundMessageTrigger]
        public void OnEventStart() { }

        [OutboundMessageTrigger]
        public void OnEventStop() { }
    }
}
