/*
 * A TrackedPoseDriver that, after each pose is applied, caps the tracked height. If the local Y is
 * above MaxAvatarHeight, the camera offset transform is lowered by the excess; a cap of 0 turns
 * this off.
 */
using Elrenex.Core.Ioc;
using Elrenex.Shared.DataStorage;
using Elrenex.Shared.VContainer;
using VContainer;
using UnityEngine;
using UnityEngine.InputSystem.XR;

namespace Elrenex.Features.Client.XR
{
    public class AdvancedTrackedPoseDriver : TrackedPoseDriver
    {
        public bool IsSyncTranform;
        [Header("Init on runtime")]
        [SerializeField] private float _maxAvatarHeight;

        public float MaxAvatarHeight
        {
            get => _maxAvatarHeight;
            set => _maxAvatarHeight = value;
        }
        [SerializeField] private Transform _cameraXrOffset;
        protected override void SetLocalTransform(Vector3 newPosition, Quaternion newRotation)
        {
            base.SetLocalTransform(newPosition, newRotation);

            if (newPosition.y > _maxAvatarHeight && _maxAvatarHeight != 0)
            {
                // For example, a tracked Y of 1.8 with a cap of 1.6 gives an offset of -0.2. The
                // offset is only written while the pose is above the cap, so it keeps its last
                // value after the pose drops back below.
                float offset = -(newPosition.y - _maxAvatarHeight);
                _cameraXrOffset.transform.localPosition = new Vector3(0, offset, 0);
            }
        }
    }
}
