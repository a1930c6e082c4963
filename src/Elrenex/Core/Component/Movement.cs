/*
 * Describes how an object moves: a movement type, a path of points, speed, looping, waiting,
 * smoothing, impact behaviour, and a shape centre, scale, radius and rotation. All of these are
 * stored as serialized editor members beside the standard message triggers and handlers.
 */
using System.Runtime.Serialization;
using UnityEngine;

namespace Elrenex.Core.Component
{
    [DataContract()]
    public class Movement : StandardComponent
    {
        [DataMember] [EditorMember] public bool isOn;
        [DataMember] [EditorMember] public MovementType movementType;
        /// <summary>
        /// Starts as an empty array rather than null, so reading path.Length on a fresh instance
        /// gives 0 instead of throwing.
        /// </summary>
        [DataMember] [EditorMember] public Vector3[] path = new Vector3[0];
        [DataMember] [EditorMember] public float speed;
        [DataMember] [EditorMember] public bool isLoopForever;
        [DataMember] [EditorMember] public int loopCount;
        [DataMember] [EditorMember] public float timeWait;
        [DataMember] [EditorMember] public bool isClosedPath;
        [DataMember] [EditorMember] public int smoothPath;
        [DataMember] [EditorMember] public bool isChangeDirectionOnImpact;
        [DataMember] [EditorMember] public Vector3 shapeCenter;
        /// <summary>
        /// The default shape is 5 units on each axis with radius 5, and rotation defaults to
        /// (1,1,1) rather than zero.
        /// </summary>
        [DataMember] [EditorMember] public Vector3 shapeScale = new Vector3(5,5,5);
        [DataMember] [EditorMember] public float radius = 5;
        [DataMember] [EditorMember] public Vector3 rotation = Vector3.one;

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
