/*
 * Stores a portal's settings as serialized editor members: its name, a box or sphere shape with a
 * centre and a size for each, and tags. It marks two methods as outbound triggers and declares no
 * inbound handlers.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace Elrenex.Core.Component
{
    [DataContract()]
    public class Portal : StandardComponent
    {
        public enum PortalType { BOX, SPHERE }

        [DataMember] [EditorMember] public bool isOn;
        [DataMember] [EditorMember] public string portalName;
        [DataMember] [EditorMember] public PortalType portalType;
        [DataMember] [EditorMember] public Vector3 centerPosition;
        [DataMember] [EditorMember] public Vector3 boxBoundSize;
        [DataMember] [EditorMember] public float sphereBoundSize;
        [DataMember()] [EditorMember] public List<string> tags = new List<string>();

        [OutboundMessageTrigger]
        public void OnEventStart() { }

        [OutboundMessageTrigger]
        public void OnEventStop() { }
    }
}
