/*
 * Holds the XR rig's head, hand and XRInput references, and places the rig's transform.
 * SetXRToPlayer reparents the rig under a player root with its local pose reset. FreezeXROrigin
 * snaps it back to its parent's origin. ResetCamera realigns the camera with world axes. Start
 * turns on the camera's pose tracking and sets fixed starting positions for both hand roots.
 */
using Unity.XR.CoreUtils;
using Elrenex.Core.Log;
using VContainer;
using UnityEngine;
using UnityEngine.InputSystem.XR;

namespace Elrenex.Features.Client.XR.Input
{
    public class XrPoseDeviceManager : MonoBehaviour
    {
        [SerializeField] private XROrigin _xrOrigin;

        [SerializeField] private Transform _head;
        [SerializeField] private Transform _leftHand;
        [SerializeField] private Transform _rightHand;

        [SerializeField] private XRInput _xrInput;

        public XRInput XRInput => _xrInput;
        public Transform Head => _head;
        public Transform LeftHand => _leftHand;
        public Transform RightHand => _rightHand;

        private Transform _currentParent = null;

        public bool IsXrSetted = false;


        private void Awake()
        {
            _currentParent = transform.parent;
        }

        public void SetXRToPlayer(Transform rootKCC)
        {
            // A null root sets IsXrSetted to false and moves the rig to the scene root.
            IsXrSetted = rootKCC != null;

            ResetXrPose();
            // With worldPositionStays false, the zero local pose just set is kept, so the rig
            // lands exactly on the root's origin. It is then made the root's first child.
            transform.SetParent(rootKCC, false);

            transform.SetAsFirstSibling();
        }

        public void BackToClientEnvironment()
        { }

        private void ResetXrPose()
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        private void Start()
        {
            // Needs a TrackedPoseDriver on the XROrigin camera; GetComponent returns null without
            // one, and the enabled assignment then throws.
            _xrOrigin.Camera.GetComponent<TrackedPoseDriver>().enabled = true;

            var leftHandRoot = _leftHand.transform.parent;
            var rightHandRoot = _rightHand.transform.parent;
            // The hand roots start 0.48 to each side and 1.3 up in their parent's local space,
            // with z at 0.
            leftHandRoot.transform.localPosition = new Vector3(-.48f, 1.3f);
            rightHandRoot.transform.localPosition = new Vector3(.48f, 1.3f);
        }


        [ContextMenu("ResetCamera")]
        public void ResetCamera()
        {
            LogHelper.Log("ResetCamera" + transform.localPosition.ToString());
            // XROrigin moves its origin so that the camera sits at the world origin and faces
            // along the world axes. Afterwards this object is placed at local (0, 0, 11) relative
            // to its parent.
            _xrOrigin.MoveCameraToWorldLocation(Vector3.zero);
            _xrOrigin.MatchOriginUpOriginForward(Vector3.up, Vector3.forward);
            transform.localPosition = new Vector3(0, 0, 11);
        }

        public void FreezeXROrigin()
        {
            // Unlike ResetXrPose, this leaves localScale as it is.
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }
    }
}
