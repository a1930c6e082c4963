/*
 * Stores the settings of a light source, type, on state, intensity, colour, range, falloff and
 * spot angle, as data-contract and editor members. It carries the same two outbound triggers and
 * four inbound handlers as the other standard components.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Elrenex.Core.Component
{
    [DataContract()]
    public class LightProperty : StandardComponent
    {
        [DataMember] [EditorMember] public bool IsOn;
        [DataMember] [EditorMember] public LightType lightType;
        [DataMember] [EditorMember] public float intensity;
        [DataMember] [EditorMember] public Color Color;

        [DataMember] [EditorMember] public float range;
        [DataMember] [EditorMember] public float falloff   ; // area of fade from 100% to 0%
        /// <summary>
        /// spotAngle is stored next to range and falloff whatever lightType is; nothing in this
        /// class ties them together.
        /// </summary>
        [DataMember] [EditorMember] public float spotAngle;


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
        public void OnTriggerUpdateSetting()
        {
        }
    }
}
