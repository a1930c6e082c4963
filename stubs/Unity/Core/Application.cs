// Stand-in for Unity's Application, Time, PlayerPrefs and Resources: folders, clock, in-memory prefs, asset registry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    /// <summary>The running player: folders are real writable directories set by UnityHost.Boot.</summary>
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        public static string persistentDataPath { get; internal set; }
        public static string dataPath { get; internal set; }
        public static string streamingAssetsPath { get; internal set; }
        public static string temporaryCachePath { get; internal set; }
        public static bool isPlaying { get; internal set; }
        /// <summary>
        /// Always reports a player platform chosen from the host OS, never an editor, mobile or
        /// WebGL value, whereas Unity reports the platform actually running, Editor included.
        /// </summary>
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// The version can be set here and starts as a fixed "1.0"; in Unity it is read-only and
        /// comes from the Player Settings.
        /// </summary>
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.elrenex.client";
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Asks the host to stop (UnityHost.RunFor/RunUntil return; the host then calls UnityHost.Quit).</summary>
        public static void Quit() => UnityHost.QuitRequested = true;

        internal static void RaiseLog(string message, string stackTrace, LogType type) => logMessageReceived?.Invoke(message, stackTrace, type);
        internal static void RaiseQuitting() => quitting?.Invoke();
        internal static void ResetEvents() { logMessageReceived = null; quitting = null; }
    }

    /// <summary>Frame clock advanced by the player loop; realtimeSinceStartup is the real clock since Boot.</summary>
    public static class Time
    {
        internal static double s_time, s_unscaledTime;
        internal static System.Diagnostics.Stopwatch s_clock = System.Diagnostics.Stopwatch.StartNew();

        public static float time => (float)s_time;
        public static double timeAsDouble => s_time;
        public static double unscaledTimeAsDouble => s_unscaledTime;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)s_clock.Elapsed.TotalSeconds;
        public static double realtimeSinceStartupAsDouble => s_clock.Elapsed.TotalSeconds;
    }

    /// <summary>Preferences kept in memory for the life of a Boot.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> s_values = new Dictionary<string, object>();

        public static void SetString(string key, string value) { lock (s_values) s_values[key] = value; }
        public static void SetInt(string key, int value) { lock (s_values) s_values[key] = value; }
        public static void SetFloat(string key, float value) { lock (s_values) s_values[key] = value; }
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        /// <summary>
        /// Does nothing: values live only in memory for the run, whereas Unity writes PlayerPrefs
        /// to disk so they persist across sessions.
        /// </summary>
        public static void Save() { }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (s_values) return s_values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }
    }

    /// <summary>Assets registered with UnityHost.AddResource, looked up by path (without extension).</summary>
    public static class Resources
    {
        internal static List<(string Path, Object Asset)> s_assets = new List<(string, Object)>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance) =>
            s_assets.FirstOrDefault(a => a.Path == Normalize(path) && systemTypeInstance.IsInstanceOfType(a.Asset) && a.Asset).Asset;

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        /// <summary>Every asset in the folder and its subfolders ("" is all).</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var folder = Normalize(path);
            return s_assets.Where(a => (folder == "" || a.Path == folder || a.Path.StartsWith(folder + "/"))
                                       && systemTypeInstance.IsInstanceOfType(a.Asset) && a.Asset)
                           .Select(a => a.Asset).ToArray();
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The load happens at once, so the request is already done when it is returned;
            // Unity's request completes on a later frame.
            var request = new ResourceRequest { asset = Load(path, type) };
            request.Finish();
            return request;
        }

        /// <summary>
        /// Unloads nothing and returns an operation that is already done, whereas Unity frees
        /// assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }


        internal static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');
    }
}
