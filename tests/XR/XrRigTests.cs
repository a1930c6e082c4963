/*
 * Checks an XR rig from XrRig.Build against its pose device manager and camera driver. Each test
 * boots UnityHost, builds a fresh rig, sets transforms or input values, runs UnityHost.Frame so
 * components update, then asserts the resulting transforms.
 */
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Elrenex.Tests.XR
{
    public class XrRigTests
    {
        /// <summary>
        /// Compares by distance under 1e-4, so rounding from rotations and parenting does not fail
        /// an exact Vector3 match.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual) =>
            Assert.True((expected - actual).magnitude < 1e-4f, $"expected {expected}, got {actual}");

        [Fact]
        public void Rig_starts_its_hands_and_camera_driver_then_moves_onto_the_player_and_back()
        {
            UnityHost.Boot();
            var rig = XrRig.Build();
            // Disabled here so the assertion after SetXRToPlayer shows that the call turns the
            // driver on.
            rig.Driver.enabled = false;
            var player = new GameObject("Player");
            player.transform.SetPositionAndRotation(new Vector3(5, 0, 3), Quaternion.Euler(0, 90, 0));
            // The player already has a child, so the GetChild(0) check shows the rig is expected
            // to go first among the player's children.
            new GameObject("Body").transform.SetParent(player.transform);
            // A scale of 2 makes the later check show that attaching resets the rig's local scale
            // to one.
            rig.Manager.transform.localScale = new Vector3(2, 2, 2);
            UnityHost.Frame();

            rig.Manager.SetXRToPlayer(player.transform);

            Assert.True(rig.Driver.enabled);
            Near(new Vector3(-.48f, 1.3f, 0), rig.Left.transform.parent.localPosition);
            Near(new Vector3(.48f, 1.3f, 0), rig.Right.transform.parent.localPosition);
            Assert.True(rig.Manager.IsXrSetted);
            Assert.Same(player.transform.GetChild(0), rig.Manager.transform);
            Near(new Vector3(5, 0, 3), rig.Manager.transform.position);
            Near(Vector3.one, rig.Manager.transform.localScale);

            rig.Manager.SetXRToPlayer(null);
            Assert.False(rig.Manager.IsXrSetted);
            Assert.Null(rig.Manager.transform.parent);
        }

        [Fact]
        public void ResetCamera_centres_the_camera_on_the_rig_turns_the_origin_forward_and_sets_the_rig_11_ahead()
        {
            UnityHost.Boot();
            var rig = XrRig.Build();
            rig.Origin.transform.SetPositionAndRotation(new Vector3(3, 0, -2), Quaternion.Euler(0, 120, 0));
            // The origin starts at (3, 0, -2) turned 120 degrees and the head sits at (0.4, 1.7,
            // 0.2), yet the camera is still expected at (0, 0, 11) world with the origin facing
            // +Z.
            rig.Actions["Head/Position"].SetValue(new Vector3(0.4f, 1.7f, 0.2f));
            rig.Actions["Head/Rotation"].SetValue(Quaternion.identity);
            UnityHost.Frame();

            rig.Manager.ResetCamera();

            Near(new Vector3(0, 0, 11), rig.Origin.Camera.transform.position);
            Near(Vector3.forward, rig.Origin.transform.forward);
            Near(new Vector3(0, 0, 11), rig.Manager.transform.localPosition);
            // FreezeXROrigin is expected to clear the 11-unit forward local offset that
            // ResetCamera gave the rig.
            rig.Manager.FreezeXROrigin();
            Near(Vector3.zero, rig.Manager.transform.localPosition);
        }

        [Fact]
        public void Camera_above_the_max_height_is_pushed_down_by_the_offset_and_kept_below_it()
        {
            UnityHost.Boot();
            var rig = XrRig.Build();
            rig.Driver.MaxAvatarHeight = 1.8f;
            rig.Actions["Head/Rotation"].SetValue(Quaternion.identity);
            // Head at 2.0 against a 1.8 maximum: the offset drops by 2.0 - 1.8 = 0.2 while the
            // driver keeps the raw tracked height.
            rig.Actions["Head/Position"].SetValue(new Vector3(0.1f, 2.0f, 0));
            UnityHost.Frame();
            Near(new Vector3(0.1f, 2.0f, 0), rig.Driver.transform.localPosition);
            Near(new Vector3(0, -0.2f, 0), rig.CameraOffset.localPosition);

            // Lowering the head to 1.5 leaves the offset at -0.2, so it is not expected to rise
            // back.
            rig.Actions["Head/Position"].SetValue(new Vector3(0, 1.5f, 0));
            UnityHost.Frame();
            Near(new Vector3(0, -0.2f, 0), rig.CameraOffset.localPosition);

            // With a maximum of 0, a 2.5 head height changes nothing, so zero is expected to
            // switch the limit off.
            rig.Driver.MaxAvatarHeight = 0;
            rig.Actions["Head/Position"].SetValue(new Vector3(0, 2.5f, 0));
            UnityHost.Frame();
            Near(new Vector3(0, -0.2f, 0), rig.CameraOffset.localPosition);
        }
    }
}
