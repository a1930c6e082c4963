/*
 * Holds the settings of a light beam: on state, colour, intensity, thickness, range, spot angle,
 * source radius, placement, a motion mode with its speed, and spectrum control. All of them are
 * data-contract and editor members. Message handling comes from StandardComponent, and the class
 * marks two methods as outbound triggers and four as inbound handlers.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Elrenex.Core.Component
{
    /// <summary>
    /// Under DataContract only members carrying DataMember take part in data-contract
    /// serialization, so a new setting needs that attribute to be saved.
    /// </summary>
    [DataContract]
    public class LightBeam : StandardComponent
    {
        [DataMember] [EditorMember] public bool isOn;
        [DataMember] [EditorMember] public Color color;
        [DataMember, EditorMember] public float intensityGlobal;
        [DataMember, EditorMember] public float sideThickness;
        [DataMember, EditorMember] public float lightRangeMaxDistance;

        [DataMember, EditorMember] public float spotAngle;
        [DataMember, EditorMember] public float lightSourceRadius;

        [DataMember] [EditorMember] public Vector3 positionLightBeam;
        [DataMember] [EditorMember] public Vector3 rotationLightBeam;

        /// <summary>
        /// 0: not move, 1: move around self center, 2: move around point center, 3:random around self center, 4: random arount point center
        /// </summary>
        [DataMember, EditorMember]
        public LightBeamMode mode;
        [DataMember] [EditorMember] public float modeSpeed;
        [DataMember] [EditorMember] public bool controlBySpectrum;
        [DataMember] [EditorMember] public SpectrumMode modeSpectrum;
        
        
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
        public void OnTriggerUpdateSetting() { }
    }

   
}
