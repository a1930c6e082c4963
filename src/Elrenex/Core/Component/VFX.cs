/*
 * Component that describes a visual effect through an on flag, an effect type, a position offset,
 * and integer particle lifetime, count and size, each serialized and shown in the editor. Its
 * attributes mark two methods as outbound message triggers and four methods as inbound message
 * handlers.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Elrenex.Core.Component
{
    /// <summary>
    /// Under DataContract serialization, only the fields marked DataMember are written and read.
    /// </summary>
    [DataContract]
    public class VFX : StandardComponent
    {
        [DataMember, EditorMember]
        public bool isOn;

        [DataMember, EditorMember]
        public VFXType vfxType;

        [DataMember, EditorMember]
        public Vector3 positionOffset;

        [DataMember, EditorMember]
        public int particleLifeTime;

        [DataMember, EditorMember]
        public int particleNumber;

        [DataMember, EditorMember]
        public int particleSize;

        [OutboundMessageTrigger]
        public void OnEventStart()
        {
        }

        [OutboundMessageTrigger]
        public void OnEventStop()
        {
        }

        [InboundMessageHandlerAttribute]
        public void OnTriggerStart()
        {
        }

        [InboundMessageHandlerAttribute]
        public void OnTriggerStop()
        {
        }

        [InboundMessageHandlerAttribute]
        public void OnTriggerReset()
        {
        }

        [InboundMessageHandlerAttribute]
        public void OnTriggerUpdateSetting()
        {
        }
    }
}
