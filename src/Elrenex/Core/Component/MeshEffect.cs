/*
 * Keeps the settings of a mesh effect, its on state, a two-axis scale, an effect type and a colour
 * and intensity value, as serialized editor members. It tags two methods as outbound triggers and
 * four as inbound handlers.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Elrenex.Core.Component
{
    [DataContract()]
    public class MeshEffect : StandardComponent
    {
        [DataMember] [EditorMember] public bool isOn;
        /// <summary>
        /// A Vector2, so only two axes of scale are stored.
        /// </summary>
        [DataMember] [EditorMember] public Vector2 scaleEffect;
        [DataMember] [EditorMember] public MeshEffectType meshEffectType; 
        
        // nếu là effect thì ko sử dụng splinelight -> control bằng nguồn sáng 
        [DataMember] [EditorMember] public Color attributeValueColor;
        [DataMember] [EditorMember] public float attributeValueIntensity;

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
