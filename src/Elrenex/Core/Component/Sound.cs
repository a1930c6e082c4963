/*
 * Holds sound playback settings, a list of resources, volume, and play and public flags, as
 * serialized editor members with the standard triggers and handlers. SoundObjectData describes one
 * resource by id, with default and looping flags.
 */
using System;
using System.Runtime.Serialization;

namespace Elrenex.Core.Component
{
    [DataContract()]
    public class Sound : StandardComponent
    {
        [DataMember]
        [EditorMember]
        public bool isOn;

        [DataMember]
        [EditorMember]
        public SoundObjectData[] resources = new SoundObjectData[0];

        /// <summary>
        /// Volume is an int, and no range is enforced here.
        /// </summary>
        [DataMember]
        [EditorMember]
        public int volume;

        [DataMember]
        [EditorMember]
        public bool isPlay;


        [DataMember]
        [EditorMember]
        public bool isPublic;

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

    [Serializable, DataContract]
    public class SoundObjectData
    {
        [DataMember()]
        [EditorMember]
        public string resourceId;

        [DataMember()]
        [EditorMember]
        public string resourceName; // deprecated but keep for old data but don't use

        [DataMember()]
        [EditorMember]
        public bool isDefault;

        [DataMember()]
        [EditorMember]
        public bool isLooping;
    }
}
