// Stand-in for the Unity player itself: boot, scenes, frames (the player loop), logs, input and resources for a host program.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    /// <summary>Drives the engine stand-in: a host boots it, registers scenes, then runs frames.</summary>
    public static class UnityHost
    {
        private static MainThreadContext s_context;
        private static Thread s_mainThread;
        private static readonly object s_logLock = new object();
        private static double s_lastFrameStart;

        /// <summary>Raised once per frame before the Update pass.</summary>
        public static event Action EngineUpdate;

        /// <summary>Every Debug message since Boot.</summary>
        public static List<(LogType Type, string Message)> Logs { get; } = new List<(LogType, string)>();
        /// <summary>Whether Debug also writes to the console (default true).</summary>
        public static bool EchoLogs { get; set; } = true;
        /// <summary>true: Time follows the real clock and frames are paced to FrameTime; false: each frame adds FrameTime.</summary>
        public static bool RealTime { get; set; } = true;
        public static double FrameTime { get; set; } = 1.0 / 60.0;
        /// <summary>Set by Application.Quit; RunFor/RunUntil stop early.</summary>
        public static bool QuitRequested { get; internal set; }
        public static bool IsMainThread => Thread.CurrentThread == s_mainThread;
        /// <summary>The main thread's context (set by Boot), for stand-ins that resume work there.</summary>
        internal static SynchronizationContext MainThreadSynchronizationContext => s_context;

        // ---- boot ----

        /// <summary>Resets all engine state, makes the calling thread the main thread, runs the
        /// [RuntimeInitializeOnLoadMethod] methods around loading firstScene.</summary>
        public static void Boot(string firstScene = null, params Assembly[] assemblies)
        {
            // what a run left alive goes as an unloaded scene's objects do (OnDisable, OnDestroy), so its
            // subscriptions to static events end with it
            foreach (var go in Engine.AllRoots().ToArray()) Engine.DestroyNow(go);
            Engine.Reset();
            SceneManager.ResetEvents();
            Application.ResetEvents();
            EngineUpdate = null;
            lock (Resources.s_assets) Resources.s_assets.Clear();
            lock (PlayerPrefs.s_values) PlayerPrefs.s_values.Clear();
            lock (s_logLock) Logs.Clear();
            UnityEngine.Input.Reset();
            ModulesState.Reset();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            QuitRequested = false;
            Time.s_time = Time.s_unscaledTime = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.s_clock = System.Diagnostics.Stopwatch.StartNew();
            s_lastFrameStart = 0;
            SetFolders();

            s_mainThread = Thread.CurrentThread;
            s_context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(s_context);
            Application.isPlaying = true;

            var methods = InitMethods(assemblies.Length > 0 ? assemblies : StubUsers());
            Action before = () => RunInit(methods, t => t != RuntimeInitializeLoadType.AfterSceneLoad);
            int index = firstScene == null ? -1 : SceneManager.Registered.FindIndex(r => r.Name == firstScene);
            if (firstScene != null && index < 0) Debug.LogError($"Scene '{firstScene}' couldn't be loaded because it has not been added to the build settings.");
            // objects made by the BeforeSceneLoad methods join the first scene, as in Unity
            if (index >= 0) SceneManager.LoadNow(index, LoadSceneMode.Single, before);
            else { _ = Engine.TargetScene; before(); }
            RunInit(methods, t => t == RuntimeInitializeLoadType.AfterSceneLoad);
            Engine.RunPendingDestroys(); // the end of the boot frame
        }

        private static void SetFolders()
        {
            var root = Environment.GetEnvironmentVariable("ELRENEX_UNITY_ROOT");
            if (string.IsNullOrEmpty(root)) root = Path.Combine(Path.GetTempPath(), "elrenex-unity-" + Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(root, "PersistentData")).FullName;
            Application.dataPath = Directory.CreateDirectory(Path.Combine(root, "Data")).FullName;
            Application.streamingAssetsPath = Directory.CreateDirectory(Path.Combine(root, "Data", "StreamingAssets")).FullName;
            Application.temporaryCachePath = Directory.CreateDirectory(Path.Combine(root, "Cache")).FullName;
        }

        /// <summary>Loaded assemblies that reference Stubs, and the ones they reference that do too.</summary>
        private static Assembly[] StubUsers()
        {
            var stubs = typeof(UnityHost).Assembly;
            var found = new List<Assembly>();
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                var a = queue.Dequeue();
                if (a == stubs || a.IsDynamic || !seen.Add(a.FullName)) continue;
                var refs = a.GetReferencedAssemblies();
                if (!refs.Any(r => r.Name == stubs.GetName().Name)) continue;
                found.Add(a);
                foreach (var r in refs)
                {
                    if (seen.Contains(r.FullName) || r.Name.StartsWith("System") || r.Name.StartsWith("Microsoft") || r.Name == "netstandard") continue;
                    try { queue.Enqueue(Assembly.Load(r)); } catch (Exception) { }
                }
            }
            return found.ToArray();
        }

        private static List<(RuntimeInitializeLoadType Type, MethodInfo Method)> InitMethods(Assembly[] assemblies)
        {
            var list = new List<(RuntimeInitializeLoadType, MethodInfo)>();
            foreach (var a in assemblies)
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attr != null && !m.ContainsGenericParameters && m.GetParameters().Length == 0) list.Add((attr.loadType, m));
                }
            }
            // earlier kinds first: SubsystemRegistration, AfterAssembliesLoaded, BeforeSplashScreen, BeforeSceneLoad
            return list.OrderByDescending(e => (int)e.Item1).ToList();
        }

        private static void RunInit(List<(RuntimeInitializeLoadType Type, MethodInfo Method)> methods, Func<RuntimeInitializeLoadType, bool> which)
        {
            foreach (var (type, m) in methods.Where(e => which(e.Type)))
            {
                Debug.Log($"[UnityHost] RuntimeInitializeOnLoadMethod ({type}): {m.DeclaringType.FullName}.{m.Name}");
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        // ---- content ----

        /// <summary>Registers what a scene holds (kept across Boot); its build index is the registration order.</summary>
        public static void RegisterScene(string name, Action build)
        {
            int i = SceneManager.Registered.FindIndex(r => r.Name == name);
            if (i >= 0) SceneManager.Registered[i] = (name, build);
            else SceneManager.Registered.Add((name, build));
        }

        /// <summary>Runs build as a scene load: Awake/OnEnable of what it creates run after it returns.</summary>
        public static void Load(Action build) => Engine.RunAsLoad(build);

        /// <summary>Builds an asset GameObject outside every scene; it never awakes. Instantiate gives live clones.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            Engine.PrefabDepth++;
            try { return build(); }
            finally { Engine.PrefabDepth--; }
        }

        public static void AddResource(string path, Object asset)
        {
            lock (Resources.s_assets) Resources.s_assets.Add((Resources.Normalize(path), asset));
        }

        /// <summary>Sets a field by name (private or inherited), as the Inspector does.</summary>
        public static void SetField(object target, string name, object value) => FindField(target.GetType(), name).SetValue(target, value);

        public static T GetField<T>(object target, string name) => (T)FindField(target.GetType(), name).GetValue(target);

        private static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        ?? t.GetField($"<{name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(type.FullName, name);
        }

        // ---- input ----

        public static void SetKey(KeyCode key, bool down) => UnityEngine.Input.Set(key, down);
        public static void SetMouseButton(int button, bool down) => UnityEngine.Input.Set(KeyCode.Mouse0 + button, down);
        public static void SetAxis(string axis, float value) => UnityEngine.Input.Axes[axis] = value;

        // ---- logs ----

        internal static void AddLog(LogType type, string message)
        {
            lock (s_logLock) Logs.Add((type, message));
        }

        // ---- frames ----

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Runs frames until done() is true; false after timeoutSeconds of real time or on Application.Quit.</summary>
        public static bool RunUntil(Func<bool> done, double timeoutSeconds = 10)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                if (QuitRequested || clock.Elapsed.TotalSeconds > timeoutSeconds) return false;
                Frame();
            }
            return true;
        }

        /// <summary>Runs frames for that much engine (unscaled) time; stops early on Application.Quit.</summary>
        public static void RunFor(double seconds)
        {
            double end = Time.s_unscaledTime + seconds;
            while (Time.s_unscaledTime < end && !QuitRequested) Frame();
        }

        /// <summary>One frame of the player loop.</summary>
        public static void Frame()
        {
            AdvanceTime();
            UnityEngine.Input.NewFrame();
            s_context?.Pump();
            SceneManager.RunPending();
            StartPass();
            Pass("FixedUpdate");
            UnityEngine.Physics.TriggerPass();
            try { EngineUpdate?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            Pass("Update");
            CoroutinePass(false);
            s_context?.Pump();
            Pass("LateUpdate");
            CoroutinePass(true);
            Engine.RunPendingDestroys();
            Engine.Live.RemoveAll(c => c._destroyed);
        }

        private static void AdvanceTime()
        {
            double delta;
            if (RealTime)
            {
                double wait = s_lastFrameStart + FrameTime - Time.realtimeSinceStartupAsDouble;
                if (Time.frameCount > 0 && wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                double now = Time.realtimeSinceStartupAsDouble;
                delta = Math.Min(now - s_lastFrameStart, Time.maximumDeltaTime);
                s_lastFrameStart = now;
            }
            else delta = FrameTime;
            Time.frameCount++;
            Time.unscaledDeltaTime = (float)delta;
            Time.deltaTime = (float)(delta * Time.timeScale);
            Time.s_unscaledTime += delta;
            Time.s_time += delta * Time.timeScale;
        }

        private static bool Runs(Component c) => !c._destroyed && c is Behaviour b && b._started && b.isActiveAndEnabled;

        /// <summary>Start for every enabled, active behaviour not yet started (those started in it too).</summary>
        private static void StartPass()
        {
            for (int round = 0; round < 10; round++)
            {
                var todo = Engine.Live.Where(c => c is Behaviour b && !b._started && !b._destroyed && b.isActiveAndEnabled).ToArray();
                if (todo.Length == 0) return;
                foreach (Behaviour b in todo)
                {
                    if (b._started || !b.isActiveAndEnabled) continue;
                    b._started = true;
                    Engine.Send(b, "Start");
                }
            }
        }

        private static void Pass(string message)
        {
            foreach (var c in Engine.Live.ToArray())
                if (Runs(c)) Engine.Send(c, message);
        }

        private static void CoroutinePass(bool endOfFrame)
        {
            Coroutine[] all;
            lock (Engine.Coroutines) all = Engine.Coroutines.ToArray();
            foreach (var co in all)
            {
                if (co._done) continue;
                if (co._owner._destroyed) { co.Stop(); continue; }
                if (endOfFrame ? co._endOfFrame : !co._endOfFrame && co.Ready)
                {
                    co._endOfFrame = false;
                    co.Step();
                }
            }
        }

        /// <summary>Quits: OnApplicationQuit on live behaviours, Application.quitting, then OnDisable/OnDestroy of all.</summary>
        public static void Quit()
        {
            foreach (var c in Engine.Live.ToArray()) if (!c._destroyed && c is Behaviour) Engine.Send(c, "OnApplicationQuit");
            try { Application.RaiseQuitting(); } catch (Exception e) { Debug.LogException(e); }
            foreach (var go in Engine.AllRoots().ToArray()) Engine.DestroyNow(go);
            Object[] others;
            lock (Engine.Others) others = Engine.Others.ToArray();
            foreach (var o in others) if (o is ScriptableObject) Engine.DestroyNow(o);
            Application.isPlaying = false;
        }

        /// <summary>Runs posted continuations on the main thread when the player loop pumps it.</summary>
        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback Callback, object State)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;

            /// <summary>Runs what was queued before this call; exceptions are logged.</summary>
            internal void Pump()
            {
                for (int n = _queue.Count; n > 0 && _queue.TryDequeue(out var item); n--)
                {
                    try { item.Callback(item.State); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
