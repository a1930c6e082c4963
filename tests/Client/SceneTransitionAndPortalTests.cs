using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts;
using Elrenex.Core.GameState;
using Elrenex.Core.Networking.Checker;
using Elrenex.Examples.ClientHost;
using Elrenex.Features.Client.Runner;
using Elrenex.Features.Client.SceneTransition;
using Elrenex.Shared.DataStorage;
using Elrenex.Tests.Addr;
using Fusion;
using FusionStandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Elrenex.Tests.Client
{
    public class SceneTransitionAndPortalTests
    {
        [Fact]
        public void A_server_switch_fades_to_black_and_a_failed_reconnect_fades_back_in()
        {
            using var world = new ClientWorld();
            var client = world.Runner;
            var fader = Object.FindObjectOfType<AdvancedCameraFader>();
            var first = client.StartClientAsync("home-1", false);
            ClientWorld.Wait(() => first.IsCompleted);
            // The first session ends with the fader fully faded in: not fading, alpha 0.
            ClientWorld.Wait(() => !fader.IsFading && fader.Alpha == 0f);

            // Holding the start result open keeps the server switch pending, so the fader can be
            // checked mid-switch.
            var answer = new TaskCompletionSource<StartGameResult>();
            FusionHost.StartGameAnswer = (runner, args) => answer.Task;
            var second = client.StartClientAsync("w-2", true);
            UnityHost.RunFor(1.0);
            // One second into the switch the screen is fully black, alpha 1.
            Assert.Equal(1f, fader.Alpha);

            answer.SetResult(new StartGameResult { ShutdownReason = ShutdownReason.GameNotFound });
            ClientWorld.Wait(() => second.IsCompleted && fader.Alpha == 0f);
            Assert.False(second.Result);
            // After a refused reconnect the screen fades back in, the start reports false, and the
            // connectivity checker moves to FusionReconnecting.
            Assert.Equal(NetworkConnectivityChecker.EscalationState.FusionReconnecting, Object.FindObjectOfType<NetworkConnectivityChecker>().State);

            SceneTransitionVisualDirector.SetLoadingCameraActive(true, "test");
            Assert.True(HardwareComponentReferences.Instance.LoadingCamera.enabled);
            // Turning the loading camera on also switches the main camera to the Overlay render
            // type.
            Assert.Equal(CameraRenderType.Overlay, HardwareComponentReferences.Instance.MainCameraTransform.GetUniversalAdditionalCameraData().renderType);
        }

        [Fact]
        public void A_loaded_world_is_set_up_once_with_a_blink_and_ends_its_download_totals()
        {
            var folder = AddrContent.NewFolder();
            using var files = new FileServer(folder);
            // Two files of 1000 and 300 bytes give distinct totals, so the second total shows
            // whether the first one was carried over.
            File.WriteAllBytes(Path.Combine(folder, "first.bin"), new byte[1000]);
            File.WriteAllBytes(Path.Combine(folder, "second.bin"), new byte[300]);
            var saved = Path.Combine(folder, "saved");
            // Counts the log entries marking a finished download total, one per completed
            // download.
            int Finalized() => UnityHost.Logs.Count(l => l.Message.Contains("Download/AggregateProgressFinalized"));
            using var world = new ClientWorld(sessionScene: ClientScenes.InGame);
            var downloads = Object.FindObjectOfType<ProcessingManagerForDownload>();
            var totals = new List<DownloadProgressInfo>();
            downloads.OnUpdateDownloadProgress += totals.Add;
            var fader = Object.FindObjectOfType<AdvancedCameraFader>();
            var blinks = new List<float>();
            // Records the fader's alpha each time component setup finishes, so the list shows both
            // how many setups ran and whether the screen was black at that moment.
            Action setupDone = () => blinks.Add(fader.Alpha);
            ProcessingManagerForComponent.OnAllComponentSetupDone += setupDone;
            try
            {
                var first = downloads.DownloadFile(files.Url + "first.bin", saved);
                ClientWorld.Wait(() => first.IsCompleted && Finalized() == 1);
                Assert.Equal(1000, totals.Last().TotalBytes);

                var start = world.Runner.StartClientAsync("home-1", false);
                ClientWorld.Wait(() => start.IsCompleted && SceneManager.GetActiveScene().name == ClientScenes.InGame && blinks.Count > 0);
                // Waiting another half second makes sure no second setup runs, so blinks must stay
                // a single entry of 1.
                UnityHost.RunFor(0.5);
                Assert.Equal(new[] { 1f }, blinks); // the director blinked the main camera's fader before the later handlers ran
                // The playlist storage's private setup flag is read directly.
                Assert.True(UnityHost.GetField<bool>(Object.FindObjectOfType<PlaylistDataStorage>(), "_isWorldSetupDone"));

                var second = downloads.DownloadFile(files.Url + "second.bin", saved);
                ClientWorld.Wait(() => second.IsCompleted && Finalized() == 2);
                // The second download reports 300, not 1300, so totals start fresh for each
                // download.
                Assert.Equal(300, totals.Last().TotalBytes);
            }
            finally
            {
                ProcessingManagerForComponent.OnAllComponentSetupDone -= setupDone;
                // The setup handler is static and is removed even when an assertion fails. The
                // temporary folder is deleted as well.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void The_home_labels_its_portals_with_trending_worlds_and_entering_one_joins_that_world()
        {
            using var world = new ClientWorld(sessionScene: ClientScenes.InGame);
            var start = world.Runner.StartClientAsync("home-1", false);
            ClientWorld.Wait(() => start.IsCompleted && SceneManager.GetActiveScene().name == ClientScenes.InGame);
            var portals = Enumerable.Range(1, 3).Select(i => GameObject.Find($"Elrenex_BFX_Portal_{i}")).ToArray();
            // There are two trending worlds, so the second portal turns on and the third stays
            // hidden.
            ClientWorld.Wait(() => world.Requested("GetTrendingWorlds") && portals[1].activeSelf);

            Assert.Equal("Plaza", portals[0].GetComponentInChildren<TextMeshPro>().text);
            Assert.Equal("Stage", portals[1].GetComponentInChildren<TextMeshPro>().text);
            Assert.False(portals[2].activeSelf);
            Assert.True(world.Resolve<ClientDataStorage>().IsInUserHome);

            // Moving the player onto the second portal enters it. That looks up world w-2 and
            // sends a join for it.
            GameObject.Find("Player").transform.position = portals[1].transform.position;
            ClientWorld.Wait(() => world.Requested("JoinWorld"));
            var join = world.Backend.Requests.Single(r => r.OperationName == "JoinWorld").Variables;
            Assert.Equal("w-2", (string)join["worldId"]);
            Assert.True(world.Requested("GetWorldByID"));
        }
    }
}
