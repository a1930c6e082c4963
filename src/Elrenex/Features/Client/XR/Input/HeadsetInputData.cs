using Fusion;
using UnityEngine;

namespace Elrenex.Features.Client.XR.Input
{
    /// <summary>
    /// The network input of a headset: head pose and both controllers.
    /// </summary>
    public struct HeadsetInputData : INetworkInput
    {
        public Vector3 HeadPosition;
        public Quaternion HeadRotation;
        public InputDataController Left;
        public InputDataController Right;
    }
}
