using System.Threading;
using Elrenex.Features.Client.XR.Input;
using Fusion;
using FusionStandIn;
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

        /// <summary>A rig set up on a running client runner that polls input each frame (the player prefab's part),
        /// with these XR devices connected, after its first frame.</summary>
        private static (XrRig Rig, NetworkRunner Runner) StartRig(params UnityEngine.XR.InputDevice[] devices)
        {
            UnityHost.Boot();
            InputDevices.SetConnected(devices);
            FusionHost.StartGameAnswer = null;
            var rig = XrRig.Build();
            NetworkRunner runner = null;
            UnityHost.Load(() =>
            {
                var runnerObject = new GameObject("Runner");
                runner = runnerObject.AddComponent<NetworkRunner>();
                runnerObject.AddComponent<NetworkEvents>();
            });
            rig.Input.Setup(runner);
            runner.ProvideInput = true;
            runner.StartGame(new StartGameArgs { GameMode = GameMode.Client, SessionName = "xr" }).GetAwaiter().GetResult();
            UnityHost.Frame();
            return (rig, runner);
        }

        [Fact]
        public void A_poll_sends_the_head_pose_and_each_hands_pose_values_and_flags_once()
        {
            var (rig, runner) = StartRig(new UnityEngine.XR.InputDevice("Meta", TrackedController));
            rig.Actions["Head/Position"].SetValue(new Vector3(0.1f, 1.6f, 0f));
            rig.Actions["Left/Position"].SetValue(new Vector3(-0.3f, 1.2f, 0.4f));
            rig.Actions["Left/Rotation"].SetValue(Quaternion.Euler(0, 90, 0));
            rig.Actions["Left/GrabValue"].SetValue(0.8f);
            rig.Actions["Left/Grab"].SetPressed(true);
            rig.Actions["Right/Use"].SetPressed(true);

            UnityHost.RunFrames(2); // the controllers read the press, then the runner polls
            var first = (HeadsetInputData)runner.LastInput;
            UnityHost.Frame();
            var second = (HeadsetInputData)runner.LastInput;

            Assert.Equal(new Vector3(0.1f, 1.6f, 0f), first.HeadPosition);
            Assert.Equal(new Vector3(-0.3f, 1.2f, 0.4f), first.Left.Position);
            Assert.Equal(90f, first.Left.LocalRotation.eulerAngles.y, 3);
            Assert.Equal(0.8f, first.Left.GrabValue);
            Assert.Equal(InputAction.GRAB, first.Left.Actions);
            Assert.Equal(InputState.GRAB_HOLD | InputState.OCCULUS_CONTROLS, first.Left.States);
            Assert.Equal(InputAction.USE, first.Right.Actions);
            Assert.Equal(InputState.OCCULUS_CONTROLS, first.Right.States);
            Assert.Equal(0, (int)second.Left.Actions);
            Assert.Equal(InputState.GRAB_HOLD | InputState.OCCULUS_CONTROLS, second.Left.States);
        }

        [Fact]
        public void A_second_rig_destroys_itself_and_leaves_the_shared_actions_enabled()
        {
            var (rig, _) = StartRig();
            var second = XrRig.Build(rig);
            UnityHost.Frame();

            Assert.True(second.Input == null);
            Assert.True(rig.Actions["Left/Grab"].enabled);
            rig.Input.enabled = false;
            Assert.False(rig.Actions["Left/Grab"].enabled);
        }

        [Fact]
        public void Controller_model_is_checked_again_after_half_a_second_until_a_device_shows()
        {
            var (rig, _) = StartRig();
            Assert.False(rig.Left.IsOculusTouchController);

            InputDevices.SetConnected(new UnityEngine.XR.InputDevice("Oculus", TrackedController));
            Assert.False(rig.Left.IsOculusTouchController);
            UnityHost.RunFor(0.6);
            Assert.True(rig.Left.IsOculusTouchController);
        }

        [Fact]
        public void A_weaker_haptic_pulse_is_dropped_while_a_stronger_one_runs()
        {
            var (rig, _) = StartRig();
            var device = new UnityEngine.InputSystem.InputDevice("LeftHand");
            rig.Actions["Left/Haptics"].Bind(device);

            rig.Left.TriggerHaptics(2f, 1f, 0.05f);
            rig.Left.TriggerHaptics(0.5f, 1f, 0.05f);
            Thread.Sleep(100); // the pulse runs out in real time
            UnityHost.Frame();
            rig.Left.TriggerHaptics(0.5f, 1f, 0.05f);

            Assert.Equal(new[] { (1f, 1f, 0.05f), (0.5f, 1f, 0.05f) }, device.receivedImpulses);
        }
    }
}
