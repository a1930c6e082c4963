using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BackendStandIn;
using Elrenex.Core.Addressable;
using Elrenex.Core.Download;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Core.GameState;
using Elrenex.Examples.ClientHost;
using Elrenex.Features.Client;
using UnityEngine;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

namespace Elrenex.Tests.Addr
{
    public class DownloadProcessingTests : IDisposable
    {
        private readonly string root = AddrContent.NewFolder();
        /// <summary>
        /// Eight hex characters make the package, shared-bundle and alias names unique to this test
        /// instance.
        /// </summary>
        private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
        private FileServer server;
        private readonly Backend backend = Backend.Start();
        private ProcessingManagerForDownload manager;
        private readonly List<DownloadProgressInfo> progress = new List<DownloadProgressInfo>();

        // Booted inside each test, so the engine's context (not xunit's) owns the async void work.
        private void Start()
        {
            UnityHost.Boot();
            server = new FileServer(root);
            // Registering the alias "@elrenex/world{tag}@1.0" lets scoped downloads resolve to the
            // local catalog without the backend.
            var catalog = AddrContent.WritePackage(root, "world" + tag, "shared-" + tag, "hash-shared-" + tag);
            Elrenex._App.Core.Addressable.ElrenexAddressableRegistryResolver.Instance.Register($"@elrenex/world{tag}@1.0", catalog);
            // The loader knows the project "world" only, so a scene download from "world" succeeds
            // and one from "nowhere" fails.
            var loader = new MultiProjectAddressableLoader(new Dictionary<string, string> { ["world"] = catalog });
            var url = backend.BaseUrl;
            var api = new ElrenexApi(new ElrenexApiSettings { UserGraphQL = url, AvatarGraphQL = url, AuthGraphQL = url, MasterServerGraphQL = url, RestApi = url + "/api" });
            ProcessingManagerForDownload created = null;
            // The component is made inside the host's load step, and its private dependencies are
            // written by field name in place of injection.
            UnityHost.Load(() =>
            {
                created = new GameObject("Processing").AddComponent<ProcessingManagerForDownload>();
                UnityHost.SetField(created, "_elrenexApi", api);
                UnityHost.SetField(created, "_downloadManager", new DownloadManager(loader));
                UnityHost.SetField(created, "_addressableLoader", loader);
            });
            manager = created;
            manager.OnUpdateDownloadProgress += progress.Add;
            // Waits for the "Resolver registered" log, so boot has finished setting up the
            // addressable resolver before any download starts.
            Assert.True(UnityHost.RunUntil(() => UnityHost.Logs.Any(l => l.Message.Contains("Resolver registered"))));
        }

        public void Dispose()
        {
            server?.Dispose();
            backend.Dispose();
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Read through reflection on each access, so every RunUntil check sees the live job table.
        /// </summary>
        private Dictionary<string, ProcessingJob> Jobs => UnityHost.GetField<Dictionary<string, ProcessingJob>>(manager, "jobsById");

        private static T Await<T>(System.Threading.Tasks.Task<T> task) => ScopedAddressableTests.Await(task);

        /// <summary>
        /// A 16-bit mono PCM WAV at 8000 Hz: a 44-byte header plus 2 bytes per sample, so Wav(800)
        /// is 44 + 1600 = 1644 bytes.
        /// </summary>
        private static byte[] Wav(int samples)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write("RIFF"u8.ToArray()); w.Write(36 + samples * 2); w.Write("WAVEfmt "u8.ToArray());
            // Format chunk: size 16, PCM (1), one channel, 8000 samples/s, 16000 bytes/s (8000 ×
            // 2), block align 2, 16 bits.
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
            w.Write("data"u8.ToArray()); w.Write(samples * 2);
            for (var i = 0; i < samples; i++) w.Write((short)(i * 40));
            return stream.ToArray();
        }

        [Fact]
        public void ClientSceneInjectsTheProcessingManagerBeforeItIsEnabled()
        {
            // Boots the real client scenes in place of Start, so the manager gets its dependencies
            // from the client's container rather than by reflection.
            ClientScenes.Register();
            UnityHost.Boot(ClientScenes.Boot, typeof(ClientRootLifetimeScope).Assembly);

            Assert.True(UnityHost.RunUntil(() => SceneManager.GetActiveScene().name == ClientScenes.Client, 5));
            var processing = UnityEngine.Object.FindObjectOfType<ProcessingManagerForDownload>();
            Assert.IsType<DownloadManager>(UnityHost.GetField<IDownloadManager>(processing, "_downloadManager"));
            // (the client's other components may log that no backend answers; none of that is the processing manager's)
            Assert.DoesNotContain(UnityHost.Logs, l => l.Type == LogType.Exception && l.Message.Contains(nameof(ProcessingManagerForDownload)));
        }

        [Fact]
        public void ScopedPrefabIsDownloadedAndSpawnedOrFails()
        {
            Start();
            var alias = $"@elrenex/world{tag}@1.0";
            var id = Await(manager.DownloadAddressable<GameObject>(alias, "Cube")).ToString();
            // "Nope" is not in the catalog, so this job is still created but ends as SPAWN_FAILED.
            var badId = Await(manager.DownloadAddressable<GameObject>(alias, "Nope")).ToString();
            GameObject loaded = null;
            Await(manager.DownloadAddressable<GameObject>(alias, "Cube", (prefab, jobId) => loaded = prefab));

            // The first call, with no callback, still spawns a clone, which is why "Cube(Clone)"
            // is found below.
            Assert.True(UnityHost.RunUntil(() => Jobs[id].Status == WorldObjectStatus.SPAWNED && Jobs[badId].Status == WorldObjectStatus.SPAWN_FAILED));
            Assert.Equal("Cube", loaded.name);
            Assert.NotNull(GameObject.Find("Cube(Clone)"));
            Assert.True(UnityHost.RunUntil(() => progress.Any(p => p.Percent01 == 1f)));
        }

        [Fact]
        public void SceneIsDownloadedAndOpenedOrReportedFailed()
        {
            Start();
            SceneInstance opened = default;
            var failed = false;
            ScopedAddressableTests.Await(manager.DownloadSceneAddressable("world", "World", LoadSceneMode.Additive, (scene, jobId) => opened = scene));
            // "nowhere" is unknown to the loader, so the failure callback runs and the job ends as
            // DOWNLOAD_FAILED.
            ScopedAddressableTests.Await(manager.DownloadSceneAddressable("nowhere", "World", LoadSceneMode.Additive, null, () => failed = true));

            // The name comes from the scene entry in the bundle written by WritePackage.
            Assert.Equal("World_world" + tag, opened.Scene.name);
            Assert.True(opened.Scene.isLoaded);
            Assert.NotNull(GameObject.Find("Floor"));
            Assert.True(failed);
            Assert.Equal(WorldObjectStatus.DOWNLOAD_FAILED, Jobs.Values.Single(j => j.CatalogAlias == "nowhere").Status);
            Assert.Contains(UnityHost.Logs, l => l.Message.Contains("Download/SceneAddressableLoadSceneDone"));
        }

        [Fact]
        public void FilesAreDownloadedByUrlAndByResourceKey()
        {
            Start();
            File.WriteAllBytes(Path.Combine(root, "a.wav"), Wav(800));
            var dir = Path.Combine(root, "saved");
            Directory.CreateDirectory(dir);
            // The resource-key route returns the server URL plus a metadata file name of
            // "folder/song.wav"; the asserts below show only "song.wav" is used.
            backend.Rest("GET", "/api/resources/song/versions/2/url", $"{{\"url\":\"{server.Url}a.wav\",\"metadata\":{{\"fileName\":\"folder/song.wav\"}}}}");

            var byUrl = Await(manager.DownloadFile(server.Url + "a.wav?name=named.wav", dir));
            var byKey = Await(manager.DownloadFile("song", "2", dir));

            Assert.Equal(Path.Combine(dir, "named.wav"), byUrl);
            Assert.Equal(Path.Combine(dir, "song.wav"), byKey);
            // 1644 is the size of Wav(800), so the whole file arrived.
            Assert.Equal(1644, new FileInfo(byKey).Length);
            var fallback = Await(manager.GetFileNameFromUrl(server.Url + "missing.wav"));
            // When the name lookup fails, the fallback is UnknownFile_ plus 32 hex digits plus
            // .mp3.
            Assert.Matches("^UnknownFile_[0-9a-f]{32}\\.mp3$", fallback);
            Assert.NotEqual(fallback, Await(manager.GetFileNameFromUrl(server.Url + "gone.wav"))); // each failed lookup gets its own name
            var missing = manager.DownloadFile(server.Url + "missing.wav", dir);
            Assert.True(UnityHost.RunUntil(() => missing.IsCompleted));
            Assert.True(missing.IsFaulted);
            Assert.False(File.Exists(Path.Combine(dir, fallback))); // the 404 page is not left as the fallback-named file
            var alsoMissing = manager.DownloadFile(server.Url + "gone.wav", dir);
            Assert.True(UnityHost.RunUntil(() => alsoMissing.IsCompleted));
            Assert.True(alsoMissing.IsFaulted);
        }

        [Fact]
        public void AudioClipsAreDownloadedAndLoaded()
        {
            Start();
            File.WriteAllBytes(Path.Combine(root, "a.wav"), Wav(800));
            File.WriteAllBytes(Path.Combine(root, "b.wav"), Wav(1600));
            // The route has an empty version segment, since the call by resource key below passes
            // no version.
            backend.Rest("GET", "/api/resources/b/versions//url", $"{{\"url\":\"{server.Url}b.wav\",\"metadata\":{{\"fileName\":\"b.wav\"}}}}");
            var dir = Path.Combine(root, "clips");

            var clips = Await(manager.DownloadListAudioClips(new List<string> { server.Url + "a.wav", server.Url + "b.wav" }, dir));
            var byKey = Await(manager.DownloadAudioClipsByResourceKey("b", dir));

            Assert.Equal(new[] { 800, 1600 }, clips.Select(c => c.samples));
            Assert.Equal(1600, byKey.samples);
        }

        [Fact]
        public void TotalProgressCountsFileBytesAndEndsAtFullOnce()
        {
            Start();
            // 3,000,000 + 1000 bytes gives the total of 3,001,000 asserted below.
            File.WriteAllBytes(Path.Combine(root, "big.bin"), new byte[3_000_000]);
            File.WriteAllBytes(Path.Combine(root, "small.bin"), new byte[1000]);
            var dir = Path.Combine(root, "files");

            var big = manager.DownloadFile(server.Url + "big.bin", dir);
            var small = manager.DownloadFile(server.Url + "small.bin", dir);
            Assert.True(UnityHost.RunUntil(() => UnityHost.Logs.Any(l => l.Message.Contains("Download/AggregateProgressFinalized")), 15));
            // Runs on for half a second after the first finalization, so a second one would be
            // caught by Assert.Single.
            UnityHost.RunFor(0.5);

            Assert.True(big.IsCompletedSuccessfully && small.IsCompletedSuccessfully);
            Assert.Single(UnityHost.Logs, l => l.Message.Contains("Download/AggregateProgressFinalized"));
            // The final report carries the full byte count, 100 % and a speed of zero.
            Assert.Equal((3_001_000L, 1f, 0f), (progress.Last().TotalBytes, progress.Last().Percent01, progress.Last().SpeedBytesPerSec));
            Assert.Contains(progress, p => p.SpeedBytesPerSec > 0);
            // The percent may drop only when the total changes, as when a second file joins the
            // aggregate; while the total holds, it never goes down.
            for (var i = 1; i < progress.Count; i++)
                Assert.True(progress[i].TotalBytes != progress[i - 1].TotalBytes || progress[i].Percent01 >= progress[i - 1].Percent01);
        }
    }
}
