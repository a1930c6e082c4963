// Stand-in for XR Core Utils' XROrigin: the rig origin, moved and turned so its camera lands where asked.
using UnityEngine;

namespace Unity.XR.CoreUtils
{
    public class XROrigin : MonoBehaviour
    {
        [SerializeField] private Camera m_Camera;

        public Camera Camera { get => m_Camera; set => m_Camera = value; }

        /// <summary>Moves the origin so the camera is at the given world position.</summary>
        public void MoveCameraToWorldLocation(Vector3 desiredWorldLocation)
        {
            transform.position += desiredWorldLocation - m_Camera.transform.position;
        }

        /// <summary>Turns the origin about the camera position so its up and forward match the given ones.</summary>
        public void MatchOriginUpOriginForward(Vector3 destinationUp, Vector3 destinationForward)
        {
            var pivot = m_Camera.transform.position;
            var turn = Quaternion.LookRotation(destinationForward, destinationUp) * Quaternion.Inverse(transform.rotation);
            transform.position = pivot + turn * (transform.position - pivot);
            transform.rotation = turn * transform.rotation;
        }
    }
}
