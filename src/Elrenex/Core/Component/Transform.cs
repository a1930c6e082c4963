/*
 * Copies the object's local position, rotation and scale into serialized fields on Awake. Render
 * writes another component's stored values back onto this object's transform.
 */
using System.Runtime.Serialization;
using Elrenex.Core.Common.Utils;
using UnityEngine;
using UnityEngine.Serialization;

namespace Elrenex.Core.Component
{
    [DataContractAttribute()]
    public class Transform : StandardComponent, IComponentRenderer<Transform>
    {
        [DataMemberAttribute] [EditorMember] public Vector3 position;
        [DataMemberAttribute] [EditorMember] public Vector3 rotation;
        [DataMemberAttribute] [EditorMember] public Vector3 scale;


        protected override void Awake()
        {
            base.Awake();
            Reload();
        }
        public void Render(Transform component)
        {
            transform.localPosition = component.position;
            transform.localRotation = component.rotation.ToQuaternion();
            transform.localScale = component.scale;
            
        }
        public void Reload()
        {
            position = transform.localPosition;
            // Unity reports Euler angles in 0..360, and GetAngle maps anything above 180 to a
            // negative value: 270 becomes -90 and 180 stays 180, so stored rotations fall in
            // -180..180.
            rotation = new Vector3(GetAngle(transform.localEulerAngles.x), GetAngle(transform.localEulerAngles.y), GetAngle(transform.localEulerAngles.z));
            scale = transform.localScale;
        }
        
        private float GetAngle(float inAngle)
        {
            return inAngle > 180 ? inAngle - 360 : inAngle;
        }
        
        [InboundMessageHandlerAttribute]
        public void OnTriggerResetDefault()
        {
        }
    }
}
