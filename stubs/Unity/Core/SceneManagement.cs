// Stand-in for Unity's UnityEngine.SceneManagement: scenes registered with UnityHost, loaded on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityStandIn
{
    /// <summary>A loaded (or once loaded) scene and its root objects.</summary>
    internal sealed class SceneData
    {
        private static int s_nextHandle;
        internal static Dictionary<int, SceneData> ByHandle = new Dictionary<int, SceneData>();

        internal readonly int Handle;
        internal readonly string Name;
        internal readonly int BuildIndex;
        internal bool IsLoaded = true;
        internal readonly List<GameObject> Roots = new List<GameObject>();

        internal SceneData(string name, int buildIndex)
        {
            Handle = ++s_nextHandle;
            Name = name;
            BuildIndex = buildIndex;
            ByHandle[Handle] = this;
        }

        internal List<Transform> RootTransforms() => Roots.Select(r => r._transform).ToList();

        internal void MoveRoot(GameObject go, int index)
        {
            Roots.Remove(go);
            Roots.Insert(Math.Clamp(index, 0, Roots.Count), go);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum LocalPhysicsMode { None = 0, Physics2D = 1, Physics3D = 2 }

    /// <summary>A handle on a scene; invalid when default.</summary>
    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        private UnityStandIn.SceneData Data => UnityStandIn.SceneData.ByHandle.TryGetValue(m_Handle, out var d) ? d : null;
        public int handle => m_Handle;
        public string name => Data?.Name;
        /// <summary>
        /// The path is always built from the scene name under Assets/Scenes in this stub, whereas
        /// Unity gives the scene asset's real project path, which may lie in any folder.
        /// </summary>
        public string path => Data == null ? null : "Assets/Scenes/" + Data.Name + ".unity";
        public int buildIndex => Data?.BuildIndex ?? -1;
        public bool isLoaded => Data?.IsLoaded ?? false;
        public bool IsValid() => Data != null;

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    /// <summary>Loads the scenes registered with UnityHost.RegisterScene; loads happen on the next frame.</summary>
    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static readonly List<(string Name, Action Build)> Registered = new List<(string, Action)>();
        internal static List<(Action Run, AsyncOperation Op, int Frame)> Pending = new List<(Action, AsyncOperation, int)>();

        public static int sceneCountInBuildSettings => Registered.Count;

        public static Scene GetActiveScene() => new Scene(UnityStandIn.Engine.ActiveScene?.Handle ?? 0);
        /// <summary>
        /// This stub matches only the exact short name, while Unity also accepts the scene's path
        /// as shown in the Build Settings (without the .unity extension).
        /// </summary>
        public static Scene GetSceneByName(string name) =>
            new Scene(UnityStandIn.Engine.Scenes.FirstOrDefault(s => s.Name == name)?.Handle ?? 0);

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneBuildIndex, mode);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Registered.Count)
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return LoadSceneAsync(Registered[sceneBuildIndex].Name, mode);
        }

        /// <summary>Queues the load for the next frame; the operation is done once the scene is loaded.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = Registered.FindIndex(r => r.Name == sceneName || r.Name.EndsWith("/" + sceneName));
            if (index < 0)
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            lock (Pending) Pending.Add((() => LoadNow(index, mode), op, Time.frameCount));
            return op;
        }

        /// <summary>
        /// Runs the loads queued in an earlier frame, after that frame's destroys (held while an operation's
        /// allowSceneActivation is false).
        /// </summary>
        internal static void RunPending()
        {
            List<(Action Run, AsyncOperation Op, int Frame)> ready;
            lock (Pending)
            {
                ready = new List<(Action, AsyncOperation, int)>();
                foreach (var p in Pending)
                {
                    if (p.Frame >= Time.frameCount) break;
                    if (!p.Op.allowSceneActivation) { p.Op.progress = 0.9f; break; }
                    ready.Add(p);
                }
                Pending.RemoveRange(0, ready.Count);
            }
            // Each ready load here builds the whole scene and finishes its operation within one
            // frame, so progress never climbs gradually. In Unity, an asynchronous load can take
            // several frames while progress rises.
            foreach (var p in ready) { p.Run(); p.Op.Finish(); }
        }

        /// <summary>Loads a registered scene now: Single unloads the others first.</summary>
        internal static void LoadNow(int index, LoadSceneMode mode, Action beforeBuild = null)
        {
            var old = GetActiveScene();
            if (mode == LoadSceneMode.Single)
                foreach (var s in UnityStandIn.Engine.Scenes.ToArray()) Unload(s);
            var data = new UnityStandIn.SceneData(Registered[index].Name.Split('/').Last(), index);
            UnityStandIn.Engine.Scenes.Add(data);
            var outer = UnityStandIn.Engine.LoadingScene;
            if (mode == LoadSceneMode.Single || UnityStandIn.Engine.ActiveScene == null) UnityStandIn.Engine.ActiveScene = data;
            else UnityStandIn.Engine.LoadingScene = data;
            try
            {
                beforeBuild?.Invoke();
                UnityStandIn.Engine.RunAsLoad(Registered[index].Build);
            }
            finally { UnityStandIn.Engine.LoadingScene = outer; }
            var scene = new Scene(data.Handle);
            if (UnityStandIn.Engine.ActiveScene == data && old != scene) activeSceneChanged?.Invoke(old, scene);
            sceneLoaded?.Invoke(scene, mode);
        }

        /// <summary>Destroys a scene's objects (with OnDisable/OnDestroy) and raises sceneUnloaded.</summary>
        internal static void Unload(UnityStandIn.SceneData data)
        {
            foreach (var go in data.Roots.ToArray()) UnityStandIn.Engine.DestroyNow(go);
            data.IsLoaded = false;
            UnityStandIn.Engine.Scenes.Remove(data);
            if (UnityStandIn.Engine.ActiveScene == data) UnityStandIn.Engine.ActiveScene = UnityStandIn.Engine.Scenes.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(data.Handle));
        }

        internal static void ResetEvents()
        {
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
            lock (Pending) Pending.Clear();
            UnityStandIn.SceneData.ByHandle.Clear();
        }
    }
}
