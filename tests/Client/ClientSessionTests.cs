using System;
using System.Linq;
using System.Threading.Tasks;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Examples.ClientHost;
using Elrenex.Features.Client;
using Elrenex.Features.Client.Runner;
using Elrenex.Features.Client.XR;
using Elrenex.Features.Client.XR.Input;
using Elrenex.Shared.DataStorage;
using Elrenex.Shared.Utils;
using Elrenex.Shared.WebSocket;
using Fusion;
using Fusion.Sockets;
using FusionStandIn;
using Photon.Voice.Unity;
using RENLELOR.Features.Loading;
using RENLELOR.Features.Login;
using TORREBEX.UI.Management;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Elrenex.Tests.Client
{
    public class ClientSessionTests
    {
        /// <summary>
        /// Like Frames.Await, but a timeout throws TimeoutException through ClientWorld.Wait
        /// instead of failing an assertion.
        /// </summary>
        private static T Run<T>(Task<T> task)
        {
            ClientWorld.Wait(() => task.IsCompleted);
            return task.GetAwaiter().GetResult();
        }

        [Fact]
        public void Starts_the_session_in_its_region_shows_loading_and_keeps_a_connected_one()
        {
            using var world = new ClientWorld();
            var client = world.Runner;

            // From the session name "home-1_EU_7", the runner reports region "eu", and the API
            // keeps the full name as the current world id.
            Assert.True(Run(client.StartClientAsync("home-1_EU_7", false)));
            var runner = client._runner;
            Assert.True(runner.IsConnectedToServer);
            Assert.Equal("eu", runner.SessionInfo.Region);
            Assert.Equal("home-1_EU_7", world.Resolve<ElrenexApi>().User.CurrentWorldID);
            Assert.False(world.Resolve<ClientDataStorage>().IsInUserHome);
            // ServerChanged is the value passed to the last OnServerChanged event, so true here
            // means that event was raised with true.
            Assert.True(world.ServerChanged);
            ClientWorld.Wait(() => SceneManager.GetActiveScene().name == ClientScenes.Loading
                                   && world.Resolve<ScreenManager>().GetScreen<LoadingWorldProgressScreen>()?.gameObject.activeSelf == true);

            // Starting again with the same session name and the second flag set keeps the
            // already-connected runner object.
            Assert.True(Run(client.StartClientAsync("home-1_EU_7", true)));
            Assert.Same(runner, client._runner);
        }

        [Fact]
        public void A_refused_start_reports_the_failure_and_drops_the_runner()
        {
            using var world = new ClientWorld();
            FusionHost.AnswerWith(ShutdownReason.GameNotFound, "no such game");

            Assert.False(Run(world.Runner.StartClientAsync("w-9", false)));
            Assert.Equal(1, world.Failed);
            // After a refusal the runner reference is cleared, OnConnectedFailed fires once, and
            // OnServerChanged never fires, so ServerChanged stays null.
            Assert.Null(world.Runner._runner);
            Assert.Null(world.ServerChanged);
        }

        [Fact]
        public void Signing_in_joins_the_home_through_the_master_server_and_the_match_found_message_takes_the_client_there()
        {
            // The session loads the in-game scene here, so arriving in it shows that the
            // match_found push was acted on.
            using var world = new ClientWorld(sessionScene: ClientScenes.InGame);
            var login = world.Resolve<ScreenManager>().GetScreen<LoginScreen>();
            Assert.True(login.gameObject.activeSelf);
            ((IPointerClickHandler)login.GetComponentInChildren<Button>()).OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
            ClientWorld.Wait(() => world.Requested("JoinWorld"));
            // Sign-in first asks for the country and the home world. The join request then carries
            // region "asia" and world "home-1", both taken from those answers in ClientWorld.
            Assert.True(world.Requested("GetCountry") && world.Requested("GetUserHomeWorld"));
            var join = world.Backend.Requests.Single(r => r.OperationName == "JoinWorld").Variables;
            Assert.Equal("asia", (string)join["region"]);
            Assert.Equal("home-1", (string)join["worldId"]);

            // The pushed session name is the one the runner connects to. The worldId "home-1" in
            // the same message becomes the stored current world.
            world.PushMatchFound(true, "home-1_asia_1");

            ClientWorld.Wait(() => world.Runner._runner != null && world.Runner._runner.IsConnectedToServer);
            Assert.Equal("home-1_asia_1", world.Runner.GetCurrentSessionName());
            Assert.Equal("home-1", world.Resolve<ClientDataStorage>().CurrentWorldId);
            ClientWorld.Wait(() => SceneManager.GetActiveScene().name == ClientScenes.InGame && !login.gameObject.activeSelf);
            Assert.True(world.Resolve<ClientDataStorage>().IsInUserHome);

            // Going home sends a second JoinWorld. The extra ten frames give a stray logout time
            // to appear before the check.
            world.Runner.BackToUserHome(); // going home joins the home again and keeps the user signed in
            ClientWorld.Wait(() => world.Backend.Requests.Count(r => r.OperationName == "JoinWorld") == 2);
            UnityHost.RunFrames(10);
            Assert.False(world.Requested("Logout"));
        }

        [Fact]
        public void A_failed_match_reports_the_failure()
        {
            using var world = new ClientWorld();
            world.PushMatchFound(false, "");

            ClientWorld.Wait(() => world.Failed == 1);
            Assert.Null(world.Runner._runner);
        }

        [Fact]
        public void A_join_the_master_server_does_not_queue_calls_the_failure_handler()
        {
            using var world = new ClientWorld();
            // A null session in the join answer makes the client call the failure callback passed
            // to JoinCustomWorld.
            world.Backend.AnswerData("JoinWorld", new { joinWorld = new { vrWorldSession = (string)null } });
            var failed = false;

            world.Runner.JoinCustomWorld("asia", "w-2", () => failed = true);

            ClientWorld.Wait(() => failed);
            Assert.True(world.Requested("JoinWorld"));
        }

        [Fact]
        public void Right_control_logs_out_even_when_the_server_refuses_closing_the_socket_and_reloading_the_client()
        {
            using var world = new ClientWorld();
            // Logout is answered with an authentication error, and the test expects the local
            // sign-out to happen anyway.
            world.Backend.Answer("Logout", "{\"errors\":[{\"message\":\"token expired\",\"extensions\":{\"code\":\"UNAUTHENTICATED\"}}],\"data\":null}");
            var client = world.Runner;
            Assert.True(Run(client.StartClientAsync("home-1", false)));
            var runner = client._runner;
            var socket = world.Resolve<WebSocketManager>();
            var api = world.Resolve<ElrenexApi>();
            api.AccessToken = "tok-1";
            Constant.SetIsAutoLogin(true);

            // The key is held for exactly one frame, so the logout is triggered by that single
            // frame.
            UnityHost.SetKey(KeyCode.RightControl, true);
            UnityHost.Frame();
            UnityHost.SetKey(KeyCode.RightControl, false);

            // The reload creates a new ClientRunner, so Runner, which is looked up on every read,
            // stops returning the old one.
            ClientWorld.Wait(() => world.Runner != null && world.Runner != client && SceneManager.GetActiveScene().name == ClientScenes.Client);
            Assert.True(world.Requested("Logout"));
            Assert.False(socket.IsConnected);
            Assert.False(runner != null && runner.IsConnectedToServer);
            // Logout clears the stored auto-login flag and the access token, and shows the login
            // screen again.
            Assert.Equal(0, PlayerPrefs.GetInt("IsAutoLogin"));
            Assert.Null(api.AccessToken);
            Assert.True(world.Resolve<ScreenManager>().GetScreen<LoginScreen>().gameObject.activeSelf);

            // one rig and one XR input, the reloaded scene's, and the next session polls them
            UnityHost.RunFrames(2);
            // After the reload there must be exactly one rig and one XR input, and the static
            // Instance fields must point at those reloaded objects, not the destroyed ones.
            var rig = Assert.Single(Object.FindObjectsOfType<HardwareComponentReferences>(true));
            Assert.Same(HardwareComponentReferences.Instance, rig);
            var input = Assert.Single(Object.FindObjectsOfType<XRInput>(true));
            Assert.Same(LocalInputBase.Instance, input);
            Assert.Same(rig.MainCameraTransform.transform, input.LocalHeadTransform);
            Assert.True(Run(world.Runner.StartClientAsync("home-1", false)));
            // Values set on the head and right-controller actions show up in the runner's last
            // polled input two frames later.
            input.LocalHeadTransform.GetComponent<AdvancedTrackedPoseDriver>().positionInput.action.SetValue(new Vector3(0f, 1.7f, 0.1f));
            input.RightController.Position.action.SetValue(new Vector3(0.25f, 1.1f, 0.3f));
            UnityHost.RunFrames(2);
            var polled = (HeadsetInputData)world.Runner._runner.LastInput;
            Assert.Equal(new Vector3(0f, 1.7f, 0.1f), polled.HeadPosition);
            Assert.Equal(new Vector3(0.25f, 1.1f, 0.3f), polled.Right.Position);
            // Blocking controller input disables the controller's position action.
            world.Runner.BlockPlayerInputFromController(true);
            Assert.False(input.RightController.Position.action.enabled);
        }

        [Fact]
        public void Runner_callbacks_raise_the_client_events_and_controls_reach_the_runner()
        {
            using var world = new ClientWorld(sessionScene: ClientScenes.InGame);
            var client = world.Runner;
            // A custom season starts from a world name and an archive URL, and a successful
            // connect raises OnConnected once.
            client.StartCustomSeason("WorldA", "https://world-test.example/world_tao.zip");
            ClientWorld.Wait(() => SceneManager.GetActiveScene().name == ClientScenes.InGame);
            ClientWorld.Wait(() => world.Resolve<ScreenManager>().GetScreen<LoginScreen>().gameObject.activeSelf == false);
            Assert.Equal(1, world.Connected);

            client.SetMicroStatus(true);
            client.EnableInput(false);
            Assert.True(client.Recorder.RecordingEnabled);
            Assert.False(client._runner.ProvideInput);
            Assert.True(client.IsGameConnnected());

            // A shutdown with reason Ok does not count as a failure, but a disconnect from the
            // server does.
            client._runner.Invoke(c => c.OnShutdown(client._runner, ShutdownReason.Ok));
            Assert.Equal(0, world.Failed);
            client._runner.Invoke(c => c.OnDisconnectedFromServer(client._runner, NetDisconnectReason.Timeout));
            Assert.Equal(1, world.Failed);
        }
    }
}
