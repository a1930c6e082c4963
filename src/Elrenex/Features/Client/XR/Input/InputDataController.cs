using UnityEngine;

namespace Elrenex.Features.Client.XR.Input
{
    /// <summary>
    /// One controller's part of the network input: pose, trigger values and the flags.
    /// </summary>
    public struct InputDataController
    {
        public Vector3 Position;
        public Quaternion LocalRotation;
        public float GrabValue;
        public float ActivateValue;
        public InputState States;
        public InputAction Actions;

        /// <summary>
        /// Clears the state and action flags once they were sent.
        /// </summary>
        public void ResetState()
        {
            States = 0;
            Actions = 0;
        }
    }
}
