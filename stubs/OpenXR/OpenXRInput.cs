// Stand-in for OpenXR's OpenXRInput: a haptic impulse is delivered to the device, which keeps it.
using UnityEngine.InputSystem;

namespace UnityEngine.XR.OpenXR.Input
{
    public static class OpenXRInput
    {
        public static void SendHapticImpulse(InputAction action, float amplitude, float frequency, float duration, InputSystem.InputDevice inputDevice)
        {
            inputDevice.receivedImpulses.Add((amplitude, frequency, duration));
        }
    }
}
