// Stand-in for the Input System's XR TrackedPoseDriver: each frame it copies the pose its actions read to its transform.
namespace UnityEngine.InputSystem.XR
{
    public class TrackedPoseDriver : MonoBehaviour
    {
        [SerializeField] private InputActionProperty m_PositionInput;
        [SerializeField] private InputActionProperty m_RotationInput;

        public InputActionProperty positionInput { get => m_PositionInput; set => m_PositionInput = value; }
        public InputActionProperty rotationInput { get => m_RotationInput; set => m_RotationInput = value; }

        /// <summary>A pose part whose action is missing or disabled keeps the transform's value.</summary>
        protected virtual void Update()
        {
            var position = m_PositionInput.action;
            var rotation = m_RotationInput.action;
            if (position?.enabled != true && rotation?.enabled != true) return;
            SetLocalTransform(position?.enabled == true ? position.ReadValue<Vector3>() : transform.localPosition,
                rotation?.enabled == true ? rotation.ReadValue<Quaternion>() : transform.localRotation);
        }

        protected virtual void SetLocalTransform(Vector3 newPosition, Quaternion newRotation)
        {
            transform.localPosition = newPosition;
            transform.localRotation = newRotation;
        }
    }
}
