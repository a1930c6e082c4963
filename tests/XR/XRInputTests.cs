/*
 * Tests the XR rig's input. It covers the HeadsetInputData polled in a client session with head
 * and hand poses plus grab and use flags, and a second rig removing itself while the first keeps
 * its actions. It also covers the controller-model check that retries after half a second, and
 * haptics where a weaker pulse is dropped while a stronger one runs. StartRig connects the given
 * devices before building the rig and runs one frame so the rig has started.
 */
using System.Threading;
using Elrenex.Features.Client.XR;
using Elrenex.Features.Client.XR.Input;
using Elrenex.Tests.Client;
using UnityEngine;
using UnityEngine.XR;
using UnityStandIn;
using Xunit;

namespace Elrenex.Tests.XR
{
    public class XRInputTests
    {
        private static readonly InputDeviceCharacteristics TrackedController =
            InputDeviceCharacteristics.HardwareTracked | InputDeviceCharacteristics.Controller;

        /// <summary>A rig (the player prefab's part) with these XR devices connected, after its first frame.</summary>
        private static XrRig StartRig(params UnityEngine.XR.InputDevice[] devices)
        {
            UnityHost.Boot();
            InputDevices.SetConnected(devices);
            var rig = XrRig.Build();
            UnityHost.Frame();
            return rig;
        }

        [Fact]
        public void A_session_polls_the_head_pose_and_each_hands_pose_values_and_flags_once()
        {
            using var world = new ClientWorld();
            InputDevices.SetConnected(new UnityEngine.XR.InputDevice("Meta", TrackedController));
            var started = world.Runner.StartClientAsync("home-1", false);
            ClientWorld.Wait(() => started.IsCompleted && started.Result);
            var runner = world.Runner._runner;
            var rig = (XRInput)LocalInputBase.Instance;
            var (left, right) = (rig.LeftController, rig.RightController);
            // Values are written straight into the actions that the pose drivers and controllers
            // read.
            rig.LocalHeadTransform.GetComponent<AdvancedTrackedPoseDriver>().positionInput.action.SetValue(new Vector3(0.1f, 1.6f, 0f));
            left.Position.action.SetValue(new Vector3(-0.3f, 1.2f, 0.4f));
            left.Rotation.action.SetValue(Quaternion.Euler(0, 90, 0));
            right.Position.action.SetValue(new Vector3(0.3f, 1.1f, 0.2f));
            left.GrabValue.action.SetValue(0.8f);
            left.Grab.action.SetPressed(true);
            right.Use.action.SetPressed(true);

            UnityHost.RunFrames(2); // the controllers read the press, then the runner polls
            var first = (HeadsetInputData)runner.LastInput;
            left.Grab.action.SetPressed(false);
            UnityHost.RunFrames(2);
            var released = (HeadsetInputData)runner.LastInput;

            Assert.Equal(new Vector3(0.1f, 1.6f, 0f), first.HeadPosition);
            Assert.Equal(new Vector3(-0.3f, 1.2f, 0.4f), first.Left.Position);
            Assert.Equal(90f, first.Left.LocalRotation.eulerAngles.y, 3);
            Assert.Equal(new Vector3(0.3f, 1.1f, 0.2f), first.Right.Position);
            Assert.Equal(0.8f, first.Left.GrabValue);
            // A held grab reports the GRAB action with GRAB_HOLD state. Both hands carry
            // OCCULUS_CONTROLS, since the tracked controller was connected before start.
            Assert.Equal(InputAction.GRAB, first.Left.Actions);
            Assert.Equal(InputState.GRAB_HOLD | InputState.OCCULUS_CONTROLS, first.Left.States);
            Assert.Equal(InputAction.USE, first.Right.Actions);
            Assert.Equal(InputState.OCCULUS_CONTROLS, first.Right.States);
            // Releasing the grab reports DROP and clears GRAB_HOLD.
            Assert.Equal(InputAction.DROP, released.Left.Actions);
            Assert.Equal(InputState.OCCULUS_CONTROLS, released.Left.States);
        }

        [Fact]
        public void A_second_rig_destroys_itself_and_leaves_the_shared_actions_enabled()
        {
            var rig = StartRig();
            var second = XrRig.Build(rig);
            UnityHost.Frame();

            // Unity's == treats a destroyed object as null, so this shows the second rig's input
            // is gone.
            Assert.True(second.Input == null);
            Assert.True(rig.Actions["Left/Grab"].enabled);
            // Disabling the first rig's input disables the shared actions, which shows they are
            // tied to that rig.
            rig.Input.enabled = false;
            Assert.False(rig.Actions["Left/Grab"].enabled);
        }

        [Fact]
        public void Controller_model_is_checked_again_after_half_a_second_until_a_device_shows()
        {
            var rig = StartRig();
            Assert.False(rig.Left.IsOculusTouchController);

            // A device connected after start is not seen at once; waiting 0.6 s passes the
            // half-second recheck.
            InputDevices.SetConnected(new UnityEngine.XR.InputDevice("Oculus", TrackedController));
            Assert.False(rig.Left.IsOculusTouchController);
            UnityHost.RunFor(0.6);
            Assert.True(rig.Left.IsOculusTouchController);
        }

        [Fact]
        public void A_weaker_haptic_pulse_is_dropped_while_a_stronger_one_runs()
        {
            var rig = StartRig();
            var device = new UnityEngine.InputSystem.InputDevice("LeftHand");
            rig.Actions["Left/Haptics"].Bind(device);

            // The first value of 2 arrives as 1. The 0.5 pulse sent while that pulse runs is
            // dropped.
            rig.Left.TriggerHaptics(2f, 1f, 0.05f);
            rig.Left.TriggerHaptics(0.5f, 1f, 0.05f);
            Thread.Sleep(100); // the pulse runs out in real time
            UnityHost.Frame();
            // Once the 0.05 s pulse has run out and a frame has passed, the same weaker pulse goes
            // through.
            rig.Left.TriggerHaptics(0.5f, 1f, 0.05f);

            Assert.Equal(new[] { (1f, 1f, 0.05f), (0.5f, 1f, 0.05f) }, device.receivedImpulses);
        }
    }
}
