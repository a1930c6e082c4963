/*
 * Reads one XR controller's Input System actions every frame and places its own transform at the
 * tracked pose. Button events and the grab and activate values are collected into _data. XRInput
 * calls OnInput, GetData and ResetData in that order on each network input poll, which turns
 * everything collected since the last poll into one network sample. The class also sends haptic
 * pulses and, retrying while no controller is present, works out whether the connected controllers
 * are Oculus or Meta hardware.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.XR;
using UnityEngine.XR.OpenXR.Input;

namespace Elrenex.Features.Client.XR.Input
{
    public partial class LocalController : MonoBehaviour
    {
        [SerializeField] private bool LogHelperOutput;

        public InputActionProperty Position;
        public InputActionProperty Rotation;

        [Header("Actions")]
        public InputActionProperty Grab;
        public InputActionProperty Use;
        public InputActionProperty TeleportActivate;

        [Header("States")]
        public InputActionProperty TeleportMode;

        [Header("Grabbed Object")]
        public InputActionProperty GrabbedObjectAction;
        public InputActionProperty GrabValue;
        public InputActionProperty ActivateValue;

        [Space]
        public InputActionProperty Haptics;

        [SerializeField] private float PositionDamp = 10f;
        [SerializeField] private float RotationDamp = 10f;
        /// <summary>
        /// Holds amplitude × frequency of the pulse that is currently playing, and 0 once Update
        /// sees _hapticsResetTime has passed.
        /// </summary>
        private float _lastHapticsAmplitude = 0f;
        private float _hapticsResetTime = 0f;

        // Controller model
        private bool controllerAnalysed = false;
        private bool _isOculusTouchController = false;
        /// <summary>
        /// Starting at -1 means Time.time minus this value is always above 0.5, so the first read
        /// runs the device check at once.
        /// </summary>
        private float lastAnalysisTry = -1;
        public bool IsOculusTouchController
        {
            get
            {
                // Try to get controller characteristics, retry each 0.5 seconds because on startup it will take some seconds to get the controller data
                if (!controllerAnalysed && (Time.time - lastAnalysisTry) > 0.5f)
                {
                    _isOculusTouchController = false;
                    InputDeviceCharacteristics characteristics = InputDeviceCharacteristics.HardwareTracked | InputDeviceCharacteristics.Controller;
                    var allDevices = new System.Collections.Generic.List<UnityEngine.XR.InputDevice>();
                    InputDevices.GetDevicesWithCharacteristics(characteristics, allDevices);
                    foreach(UnityEngine.XR.InputDevice device in allDevices)
                    {
                        // The result is true if any hardware-tracked controller reports one of
                        // these manufacturers. Once any controller has been found, the result is
                        // fixed for the rest of the session.
                        if (device.manufacturer.Contains("Oculus") || device.manufacturer.Contains("Meta"))
                        {
                            _isOculusTouchController = true;
                        }
                    }
                    if (allDevices.Count > 0)
                    {
                        // Got the infos about controllers
                        controllerAnalysed = true;
                    }
                    else
                    {
                        lastAnalysisTry = Time.time; // Try again not now, wait some time
                    }
                }
                return _isOculusTouchController;
            }
        }
        public InputDataController GetData()
        {
            return _data;
        }
        /// <summary>
        /// Weaker requests are dropped while a pulse is playing. For example, with a 0.5 × 1 pulse
        /// active, a request of 0.3 × 1 is ignored and one of 0.8 × 1 replaces it. An equal value
        /// is accepted. The stored product uses the raw amplitude, while the sent impulse clamps it
        /// to 0–1. One impulse is sent to the device of each bound control.
        /// </summary>
        public void TriggerHaptics(float amplitude, float frequency, float duration)
        {
            if (_lastHapticsAmplitude > amplitude * frequency)
                return;
            _hapticsResetTime = Time.realtimeSinceStartup + duration;
            _lastHapticsAmplitude = amplitude * frequency;
            foreach (var control in Haptics.action.controls)
            {
                //Send impulse in seconds
                OpenXRInput.SendHapticImpulse(Haptics.action, Mathf.Clamp01(amplitude), frequency, duration, control.device);
            }
        }
        public void ResetData()
        {
            _data.ResetState();
        }
        private bool IsTrackingPose()
        {
            return true;
        }


        public Vector3 _avatarHandWorldPositionOverride = Vector3.zero;
        public void Update()
        {
            if (_lastHapticsAmplitude > 0 && Time.realtimeSinceStartup >= _hapticsResetTime)
                _lastHapticsAmplitude = 0;

            // A grab press and a grab release set separate flags, GRAB and DROP, so a press and a
            // release between two polls can both reach the network.
            ReadAction(Grab.action.WasPerformedThisFrame(), InputAction.GRAB);
            ReadAction(Use.action.WasPerformedThisFrame(), InputAction.USE);
            ReadAction(Grab.action.WasReleasedThisFrame(), InputAction.DROP);
            ReadAction(TeleportActivate.action.triggered, InputAction.TELEPORT);
            ReadAction(GrabbedObjectAction.action.triggered, InputAction.GRABBED_OBJECT_ACTION);


            // The analog values are overwritten each frame, so only the value from the last frame
            // before a poll is sent.
            _data.GrabValue = GrabValue.action.ReadValue<float>();
            _data.ActivateValue = ActivateValue.action.ReadValue<float>();


            // Fixed model
            Vector3 pos = Position.action.ReadValue<Vector3>();
            // The pose is applied as is, with no smoothing.
            transform.localPosition = pos;
            transform.localRotation = Rotation.action.ReadValue<Quaternion>();
        }
        
        public void SetAvatarHandPositionOverride(Vector3 avatarHandOverride)
        {
            _avatarHandWorldPositionOverride = avatarHandOverride;
        }

        public void OnInput(Fusion.NetworkRunner runner)
        {
            var position = transform.localPosition;
            // The rotation is normalized before it is stored in the network data. The states are
            // read here, once per poll, rather than every frame.
            var rotation = transform.localRotation.normalized;
            _data.Position = position;
            _data.LocalRotation = rotation;

            ReadState(Grab.action.IsPressed(), InputState.GRAB_HOLD);
            ReadState(IsOculusTouchController, InputState.OCCULUS_CONTROLS);

            ReadState(GrabbedObjectAction.action.IsPressed(), InputState.GRABBED_OBJECT_HOLD);
        }
        
        private void ReadState(bool value, InputState state)
        {
            // XOR with 0 leaves the flags unchanged when value is false. A true value toggles the
            // bit, so the same state read twice without a reset in between would cancel out.
            _data.States ^= (value) ? state : 0;
        }

        private void ReadAction(bool value, InputAction action)
        {            
            // Also an XOR toggle, so an action seen on an even number of frames between polls ends
            // up cleared, and an odd number leaves it set.
            _data.Actions ^= (value) ? action : 0;
        }
    }
}
