/*
 * Configures rotation with a minimum and maximum angle per axis, random and loop flags and a
 * speed, all stored as serialized editor members with the standard outbound triggers and inbound
 * handlers. AngleOptions is the per-axis pair.
 */
using System;
using System.Runtime.Serialization;

namespace Elrenex.Core.Component
{
    [DataContract()]
    public class Rotate : StandardComponent
    {
        [DataMember] [EditorMember] public bool isOn;
        /// <summary>
        /// Each axis gets its own AngleOptions instance up front, so the three never share one
        /// object and none starts null.
        /// </summary>
        [DataMember] [EditorMember] public AngleOptions xOptions = new AngleOptions();
        [DataMember] [EditorMember] public AngleOptions yOptions = new AngleOptions();
        [DataMember] [EditorMember] public AngleOptions zOptions = new AngleOptions();

        [DataMember] [EditorMember] public bool isRandom;
        [DataMember] [EditorMember] public bool isLoop;
        [DataMember] [EditorMember] public float speed;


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
    [Serializable]
    public class AngleOptions
    {
        /// <summary>
        /// Angles are whole numbers, and nothing here requires minAngle to be at most maxAngle.
        /// </summary>
        public int minAngle;
        public int maxAngle;
    }
}
