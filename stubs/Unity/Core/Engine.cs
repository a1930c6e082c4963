// Stand-in for Unity's native engine core: object registry, message dispatch and component lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    /// <summary>Engine state shared by the UnityEngine stand-in types; reset by UnityHost.Boot.</summary>
    internal static class Engine
    {
        /// <summary>Objects that are neither GameObjects nor Components (ScriptableObjects, assets).</summary>
        internal static HashSet<Object> Others = new HashSet<Object>(ReferenceEqualityComparer.Instance);
        /// <summary>Awoken components in update order (execution order, then awake order).</summary>
        internal static List<Component> Live = new List<Component>();
        internal static List<Coroutine> Coroutines = new List<Coroutine>();
        internal static List<(Object Target, double Time)> PendingDestroy = new List<(Object, double)>();
        internal static List<GameObject> AssetObjects = new List<GameObject>();
        internal static List<Component> LoadPending;
        internal static int PrefabDepth;
        internal static int AwakeSeq;

        internal static List<SceneData> Scenes = new List<SceneData>();
        internal static SceneData ActiveScene;
        internal static SceneData LoadingScene;
        internal static SceneData DontDestroyScene;

        /// <summary>Scene that new root GameObjects join (null while building a prefab asset).</summary>
        internal static SceneData TargetScene
        {
            get
            {
                if (PrefabDepth > 0) return null;
                if (LoadingScene != null) return LoadingScene;
                if (ActiveScene == null) { ActiveScene = new SceneData("Untitled", -1); Scenes.Add(ActiveScene); }
                return ActiveScene;
            }
        }

        internal static SceneData DontDestroy =>
            DontDestroyScene ??= new SceneData("DontDestroyOnLoad", -1);

        /// <summary>Every root GameObject of the loaded scenes (DontDestroyOnLoad last).</summary>
        internal static IEnumerable<GameObject> AllRoots()
        {
            foreach (var s in Scenes.ToArray())
                foreach (var go in s.Roots.ToArray()) yield return go;
            if (DontDestroyScene != null)
                foreach (var go in DontDestroyScene.Roots.ToArray()) yield return go;
        }

        /// <summary>Every GameObject in the loaded scenes, depth first.</summary>
        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (var root in AllRoots())
                foreach (var go in root.Hierarchy()) yield return go;
        }

        // ---- messages ----

        private static readonly Dictionary<(Type, string, int), MethodInfo> Methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The most-derived method of that name (any visibility) with that many parameters.</summary>
        internal static MethodInfo FindMessage(Type type, string name, int argCount = 0)
        {
            lock (Methods)
            {
                if (Methods.TryGetValue((type, name, argCount), out var found)) return found;
                for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length == argCount && !m.IsAbstract && !m.ContainsGenericParameters)
                        { found = m; break; }
                    if (found != null) break;
                }
                return Methods[(type, name, argCount)] = found;
            }
        }

        /// <summary>Calls a message if the object has it; exceptions are logged as Unity does.
        /// A Start that returns IEnumerator runs as a coroutine.</summary>
        internal static void Send(Object target, string name, object arg = null)
        {
            var m = FindMessage(target.GetType(), name, arg == null ? 0 : 1);
            if (m == null) return;
            object result = null;
            try { result = m.Invoke(target, arg == null ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
            // Any message method here that returns an IEnumerator starts as a coroutine, Awake and
            // OnEnable included. Unity does not run those two as coroutines.
            if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
        }

        internal static int ExecutionOrder(Type t) =>
            t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        // ---- lifecycle ----

        /// <summary>Awake (once) then OnEnable for a component whose GameObject is active in the hierarchy.</summary>
        internal static void Activate(Component c)
        {
            if (c._destroyed || c._pendingLoad || c._gameObject is null || c._gameObject._isAsset) return;
            if (!c._awoken)
            {
                c._awoken = true;
                c._awakeSeq = ++AwakeSeq;
                InsertLive(c);
                Send(c, "Awake");
                if (c._destroyed || !c._gameObject.activeInHierarchy) return;
            }
            if (c is Behaviour b && b._enabled && !b._onEnableCalled)
            {
                b._onEnableCalled = true;
                Send(b, "OnEnable");
            }
        }

        /// <summary>OnDisable for a behaviour that got OnEnable; its coroutines stop when the object goes inactive.</summary>
        internal static void Deactivate(Component c, bool objectInactive)
        {
            if (c is Behaviour b && b._onEnableCalled)
            {
                b._onEnableCalled = false;
                Send(b, "OnDisable");
            }
            if (objectInactive && c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        private static void InsertLive(Component c)
        {
            int order = ExecutionOrder(c.GetType());
            c._order = order;
            int i = Live.Count;
            while (i > 0 && Live[i - 1]._order > order) i--;
            Live.Insert(i, c);
        }

        /// <summary>Activates every component in the hierarchy below go (which must be active in hierarchy).</summary>
        internal static void ActivateHierarchy(GameObject go)
        {
            if (go._destroyed || !go.activeInHierarchy) return;
            foreach (var c in go._components.ToArray()) { Activate(c); if (go._destroyed || !go.activeInHierarchy) return; }
            foreach (var child in go._transform._children.ToArray())
                if (child._gameObject._activeSelf) ActivateHierarchy(child._gameObject);
        }

        internal static void DeactivateHierarchy(GameObject go)
        {
            foreach (var c in go._components.ToArray()) Deactivate(c, true);
            foreach (var child in go._transform._children.ToArray())
                if (child._gameObject._activeSelf) DeactivateHierarchy(child._gameObject);
        }

        /// <summary>Runs build as a scene/prefab load: Awake/OnEnable after it returns, by execution order.</summary>
        internal static void RunAsLoad(Action build)
        {
            var outer = LoadPending;
            var pending = LoadPending = new List<Component>();
            try { build(); }
            finally { LoadPending = outer; }
            int seq = 0;
            var ordered = new List<(int Order, int Seq, Component C)>();
            foreach (var c in pending) ordered.Add((ExecutionOrder(c.GetType()), seq++, c));
            ordered.Sort((a, b) => a.Order != b.Order ? a.Order.CompareTo(b.Order) : a.Seq.CompareTo(b.Seq));
            foreach (var e in ordered) e.C._pendingLoad = false;
            if (outer != null) { outer.AddRange(pending); foreach (var c in pending) c._pendingLoad = true; return; }
            foreach (var e in ordered)
                if (!e.C._destroyed && e.C._gameObject is not null && e.C._gameObject.activeInHierarchy) Activate(e.C);
        }

        /// <summary>A new component: joins the pending load, or awakes at once if its object is active.</summary>
        internal static void Created(Component c)
        {
            if (c._gameObject._isAsset) return;
            if (LoadPending != null) { c._pendingLoad = true; LoadPending.Add(c); return; }
            if (c._gameObject.activeInHierarchy) Activate(c);
        }

        // ---- destruction ----

        /// <summary>Destroys at once: OnDisable/OnDestroy for what was awake, then marks it dead.</summary>
        internal static void DestroyNow(Object obj, bool messages = true)
        {
            if (obj is null || obj._destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (messages && go.activeInHierarchy) DeactivateHierarchy(go);
                    KillHierarchy(go, messages);
                    var parent = go._transform._parent;
                    if (parent is not null) parent._children.Remove(go._transform);
                    else go._scene?.Roots.Remove(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                case Component c:
                    if (messages) Deactivate(c, true);
                    if (messages && c._awoken) Send(c, "OnDestroy");
                    c._destroyed = true;
                    c._gameObject?._components.Remove(c);
                    break;
                default:
                    if (messages && obj is ScriptableObject) { Send(obj, "OnDisable"); Send(obj, "OnDestroy"); }
                    obj._destroyed = true;
                    Others.Remove(obj);
                    break;
            }
        }

        private static void KillHierarchy(GameObject go, bool messages)
        {
            go._destroyed = true;
            foreach (var c in go._components.ToArray())
            {
                if (messages && c._awoken) Send(c, "OnDestroy");
                c._destroyed = true;
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (var child in go._transform._children.ToArray()) KillHierarchy(child._gameObject, messages);
        }

        /// <summary>Destroys what is due (and what those OnDestroy calls destroy in turn).</summary>
        internal static void RunPendingDestroys()
        {
            for (int round = 0; round < 10; round++)
            {
                var due = new List<Object>();
                lock (PendingDestroy)
                    PendingDestroy.RemoveAll(p =>
                    {
                        if (p.Time > Time.timeAsDouble) return false;
                        due.Add(p.Target);
                        return true;
                    });
                if (due.Count == 0) return;
                foreach (var o in due) DestroyNow(o);
            }
        }

        /// <summary>Forgets all engine objects (no messages) and starts with no scene.</summary>
        internal static void Reset()
        {
            foreach (var go in AllGameObjects()) { go._destroyed = true; foreach (var c in go._components) c._destroyed = true; }
            foreach (var o in Others) o._destroyed = true;
            foreach (var go in AssetObjects) { go._destroyed = true; foreach (var c in go._components) c._destroyed = true; }
            AssetObjects = new List<GameObject>();
            foreach (var c in Live) c._destroyed = true;
            Others = new HashSet<Object>(ReferenceEqualityComparer.Instance);
            Live = new List<Component>();
            Coroutines = new List<Coroutine>();
            PendingDestroy = new List<(Object, double)>();
            LoadPending = null;
            PrefabDepth = 0;
            Scenes = new List<SceneData>();
            ActiveScene = LoadingScene = DontDestroyScene = null;
        }
    }
}
