/*
 * Test fixture for music tests. The constructor writes the song files, registers the backend's
 * REST replies and builds the API client and network config. Inside a UnityHost load it then
 * creates the download and playlist components and assigns their private fields by name. Join and
 * JoinAndDownload raise the program's join event by reflection and wait on UnityHost frames.
 * Dispose quits the host, stops the backend and deletes the folder.
 */
using System;
using System.IO;
using System.Reflection;
using BackendStandIn;
using Elrenex._App.Core._Shared.WORLD_PLAYLIST.Scripts;
using Elrenex.Core.Download;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Core.GameState;
using Elrenex.Shared.Config.Network;
using UnityEngine;
using UnityStandIn;

namespace Elrenex.Tests.Music
{
    /// <summary>
    /// A world "w1" with one playlist of three 4-second WAV songs served by the backend stand-in;
    /// the third one's link points at a file the backend does not have. Builds the client's
    /// playlist objects (PlaylistDataStorage with its timeline storage, the download manager)
    /// with their injected fields set as the root scope sets them.
    /// </summary>
    internal sealed class MusicWorld : IDisposable
    {
        /// <summary>
        /// The backend starts as soon as the fixture is created and is disposed in Dispose.
        /// </summary>
        public readonly Backend Backend = Backend.Start();
        /// <summary>
        /// A GUID in the name gives each fixture its own folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "elrenex-music-" + Guid.NewGuid().ToString("N"));
        public PlaylistDataStorage Storage;

        public MusicWorld(bool withPlaylists = true)
        {
            UnityHost.Boot();
            UnityHost.RealTime = false;
            Directory.CreateDirectory(Folder);
            Backend.FilesFolder = Folder;
            File.WriteAllBytes(Path.Combine(Folder, "one.wav"), Wav(4));
            File.WriteAllBytes(Path.Combine(Folder, "two.wav"), Wav(4));
            File.WriteAllText(Path.Combine(Folder, "one.timeline.json"), "{\"effects\":[]}");
            // Builds one song's JSON: id, name, resource key, a "Jazz" artStyle in the custom
            // metadata and a 4.0 s wav artifact. A timeline key adds timeline metadata marked
            // COMPLETED, and only s1 gets one (t1).
            string song(string id, string key, string timeline = null) =>
                $"{{\"id\":\"{id}\",\"name\":\"Song {id}\",\"resource_key\":\"{key}\",\"metadata\":{{\"custom\":{{\"artStyle\":[\"Jazz\"]}}}}," +
                "\"artifacts\":{\"original\":{\"technical_specs\":{\"duration\":4.0,\"format\":\"wav\"}}}" +
                (timeline == null ? "" : $",\"timeline_metadata\":{{\"status\":\"COMPLETED\",\"resource_key\":\"{timeline}\"}}") + "}";
            // With withPlaylists false, the reply's data field is JSON null.
            string data = withPlaylists ? $"[{{\"playlist_id\":\"p1\",\"name\":\"Gift_Song\",\"songs\":[{song("s1", "k1", "t1")},{song("s2", "k2")},{song("s3", "k3")}]}}]" : "null";
            Backend.Rest("GET", "/api/vr/public/world/w1/playlists", $"{{\"status\":\"success\",\"statusCode\":200,\"data\":{data}}}");
            // Each resource key answers with a URL under the backend's /files path and a fileName.
            // k3 points at three.wav, which is never written to Folder, so that download fails.
            // The version segment in the path is empty.
            foreach (var (key, file) in new[] { ("k1", "one.wav"), ("k2", "two.wav"), ("k3", "three.wav"), ("t1", "one.timeline.json") })
                Backend.Rest("GET", $"/api/resources/{key}/versions//url", $"{{\"url\":\"{Backend.BaseUrl}/files/{file}\",\"metadata\":{{\"fileName\":\"{file}\"}}}}");

            var root = Backend.BaseUrl;
            // Every endpoint hangs off the backend's base URL.
            var api = new ElrenexApi(new ElrenexApiSettings
            {
                UserGraphQL = root + "/user/graphql", AvatarGraphQL = root + "/avatar/graphql", AuthGraphQL = root + "/auth/graphql",
                MasterServerGraphQL = root + "/master/graphql", RestApi = root + "/api",
            });
            var config = ScriptableObject.CreateInstance<ElrenexNetworkConfig>();
            // PlaylistTests expects this value in the X-Unity-Token header of the playlist
            // request.
            config.ApiHelperConfig.Default_X_unity_token = "unity-token";
            // The components are created inside a load, and their private fields are then filled
            // by name through UnityHost.SetField.
            UnityHost.Load(() =>
            {
                var download = new GameObject("ProcessingManager").AddComponent<ProcessingManagerForDownload>();
                UnityHost.SetField(download, "_elrenexApi", api);
                UnityHost.SetField(download, "_downloadManager", new DownloadManager(null));
                var go = new GameObject("PlaylistDataStorage");
                Storage = go.AddComponent<PlaylistDataStorage>();
                // The timeline storage sits on the same GameObject as PlaylistDataStorage.
                go.AddComponent<PlaylistTimelineStorage>();
                UnityHost.SetField(Storage, "_elrenexApi", api);
                UnityHost.SetField(Storage, "_elrenexNetworkConfig", config);
            });
        }

        public WorldMusicPlayer Player => Storage.MusicPlayer;
        public AudioSource Source => Storage.MusicPlayer.GetComponent<AudioSource>();

        /// <summary>What the world join does: the join request went out for "w1".</summary>
        public void Join()
        {
            Raise(typeof(Elrenex.Features.Client.Runner.JoinWorldRequester), "OnSendJoinWorldSuccess", "w1");
            // MusicPlayer becomes non-null once the join has been handled.
            Wait(() => Storage.MusicPlayer != null);
        }

        /// <summary>Joins and waits until every song's download has ended (the third one fails).</summary>
        public void JoinAndDownload()
        {
            Join();
            // Waits for s3 to be Failed and s2 to be Completed; s1 is not checked here.
            Wait(() => Storage.Downloader.GetStatusForSong("s3") == DownloadStatus.Failed
                       && Storage.Downloader.GetStatusForSong("s2") == DownloadStatus.Completed);
        }

        public static void Wait(Func<bool> done)
        {
            // RunUntil is given a limit of 15; if the condition is still false, a TimeoutException
            // is thrown.
            if (!UnityHost.RunUntil(done, 15)) throw new TimeoutException("The condition did not come true.");
        }

        /// <summary>Raises a static event of the program, as the code that owns it would.</summary>
        public static void Raise(Type type, string name, params object[] args)
        {
            // The event's backing field is read as a static non-public field. A null value means
            // no subscribers, and nothing is invoked.
            var handler = (Delegate)type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            handler?.DynamicInvoke(args);
        }

        public void Dispose()
        {
            // The host quits first, then the backend stops, then the folder is deleted
            // recursively.
            UnityHost.Quit();
            Backend.Dispose();
            Directory.Delete(Folder, true);
        }

        /// <summary>A mono 16-bit 8 kHz sine tone of the given seconds.</summary>
        private static byte[] Wav(int seconds)
        {
            const int rate = 8000;
            int samples = rate * seconds;
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            // The RIFF size is 36 plus the data bytes. For 4 s that is 32000 samples × 2 bytes =
            // 64000 data bytes, giving a RIFF size of 64036.
            w.Write("RIFF"u8.ToArray()); w.Write(36 + samples * 2); w.Write("WAVEfmt "u8.ToArray());
            // The fmt chunk is 16 bytes: PCM format 1, one channel, 8000 Hz, a byte rate of 16000,
            // a block align of 2 and 16 bits per sample.
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
            w.Write("data"u8.ToArray()); w.Write(samples * 2);
            // A 440 Hz sine at an amplitude of 8000, below the 16-bit maximum of 32767.
            for (int i = 0; i < samples; i++) w.Write((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / rate)));
            return stream.ToArray();
        }
    }
}
