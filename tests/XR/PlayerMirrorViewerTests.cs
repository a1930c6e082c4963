/*
 * Checks PlayerMirrorViewer with a mirror prefab and a ClientRunner that holds the player's input
 * actions. Showing the mirror places it ahead of the player, facing back, and disables the Move
 * action. Showing it again reuses the same mirror and resets its plane, and hiding it removes the
 * mirror and re-enables Move.
 */
using Elrenex.Features.Client.Runner;
using Elrenex.Features.Client.XR;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityStandIn;
using Xunit;

namespace Elrenex.Tests.XR
{
    public class PlayerMirrorViewerTests
    {
        /// <summary>
        /// Compares vectors within 1e-4, because rotations leave float error.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual) =>
            Assert.True((expected - actual).magnitude < 1e-4f, $"expected {expected}, got {actual}");

        [Fact]
        public void Mirror_stands_ahead_of_the_player_facing_back_blocks_the_controller_and_goes_on_hide()
        {
            UnityHost.Boot();
            var playerActions = ScriptableObject.CreateInstance<InputActionAsset>();
            var move = playerActions.AddAction("Move");
            playerActions.Enable();
            var mirrorPrefab = UnityHost.Prefab(() =>
            {
                var mirror = new GameObject("Mirror");
                var frame = new GameObject("Frame");
                frame.transform.SetParent(mirror.transform, false);
                var plane = new GameObject("Plane");
                plane.transform.SetParent(frame.transform, false);
                plane.transform.localPosition = new Vector3(0.2f, 0.1f, -0.05f);
                return mirror;
            });
            PlayerMirrorViewer viewer = null;
            UnityHost.Load(() =>
            {
                var runner = new GameObject("ClientRunner").AddComponent<ClientRunner>();
                UnityHost.SetField(runner, "_playerVRInputAction", playerActions);
                var player = new GameObject("Player");
                // A yaw of 90 points the player along +x.
                player.transform.SetPositionAndRotation(new Vector3(1, 0, 2), Quaternion.Euler(0, 90, 0));
                viewer = player.AddComponent<PlayerMirrorViewer>();
                UnityHost.SetField(viewer, "_mirrorPrefab", mirrorPrefab);
                UnityHost.SetField(viewer, "_clientRunner", runner);
            });

            viewer.ShowMirror(true, true);
            var mirror = viewer.transform.GetChild(0);
            // From (1,0,2) facing +x, the mirror stands 2.3 ahead and 1.3 up, at (3.3,1.3,2), and
            // faces −x, back toward the player.
            Near(new Vector3(3.3f, 1.3f, 2), mirror.position);
            Near(new Vector3(-1, 0, 0), mirror.forward);
            // The extra true argument moves the plane from its prefab offset to (1.4, 1.4),
            // keeping z at −0.05. Without that argument the next call puts the plane back at zero.
            Near(new Vector3(1.4f, 1.4f, -0.05f), mirror.GetChild(0).GetChild(0).localPosition);
            Assert.False(move.enabled);

            viewer.ShowMirror(true);
            Assert.Same(mirror, viewer.transform.GetChild(0));
            Near(Vector3.zero, mirror.GetChild(0).GetChild(0).localPosition);

            viewer.ShowMirror(false);
            // The frame lets the mirror's removal take effect before the child count is read.
            UnityHost.Frame();
            Assert.Equal(0, viewer.transform.childCount);
            Assert.True(move.enabled);
        }
    }
}
