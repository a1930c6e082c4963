// Stand-in for Unity's UnityEngine.Object: identity, fake-null after destroy, Instantiate/Destroy/Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>Base of every engine object. A destroyed object compares equal to null.</summary>
    public class Object
    {
        private static int s_nextId;
        // private, as Unity's own state: reflection over a derived type must not see (and copy) it
        private int m_id;
        private bool m_destroyed;
        private string m_name = "";
        internal int _id { get => m_id; set => m_id = value; }
        internal bool _destroyed { get => m_destroyed; set => m_destroyed = value; }
        internal string _name { get => m_name; set => m_name = value; }

        public Object()
        {
            _id = System.Threading.Interlocked.Increment(ref s_nextId);
            if (!(this is GameObject) && !(this is Component)) lock (Engine.Others) Engine.Others.Add(this);
        }

        /// <summary>The object's name; a component shares its GameObject's name.</summary>
        public string name
        {
            get => this is Component c && c._gameObject is not null ? c._gameObject._name : _name;
            set { if (this is Component c && c._gameObject is not null) c._gameObject._name = value; else _name = value; }
        }

        public int GetInstanceID() => _id;
        public override int GetHashCode() => _id;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && _destroyed;
        public override string ToString() => _destroyed ? "null" : $"{name} ({GetType().FullName})";

        private static bool IsNull(Object o) => o is null || o._destroyed;
        public static bool operator ==(Object x, Object y) => IsNull(x) ? IsNull(y) : !IsNull(y) && ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);

        // ---- Instantiate ----

        public static Object Instantiate(Object original) => Clone(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, (position, rotation));
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, true, (position, rotation));
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);
        public static AsyncInstantiateOperation<T> InstantiateAsync<T>(T original) where T : Object => AsyncInstantiateOperation<T>.Start(original);

        private static Object Clone(Object original, Transform parent, bool worldSpace, (Vector3 Pos, Quaternion Rot)? pose)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?._gameObject;
            if (source is null)
            {
                // The copy is shallow, so reference fields such as lists stay shared with the
                // original, whereas Unity's Instantiate copies serialized data and the clone gets
                // its own lists.
                var copy = (Object)original.MemberwiseClone();
                copy._id = System.Threading.Interlocked.Increment(ref s_nextId);
                copy._name = original._name + "(Clone)";
                if (copy is Component) return copy;
                lock (Engine.Others) Engine.Others.Add(copy);
                if (copy is ScriptableObject) { Engine.Send(copy, "Awake"); Engine.Send(copy, "OnEnable"); }
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneHierarchy(source, map);
            foreach (var pair in map) if (pair.Value is Component c) RemapFields(c, map);
            root._name = source._name + "(Clone)";

            var t = root._transform;
            var scene = parent is not null ? parent._gameObject._scene : Engine.TargetScene;
            root.SetScene(scene);
            if (parent is not null) { t._parent = parent; parent._children.Add(t); }
            else scene?.Roots.Add(root);
            if (!pose.HasValue && (parent is null || worldSpace))
                pose = (source._transform.position, source._transform.rotation);
            if (pose.HasValue) t.SetPositionAndRotation(pose.Value.Pos, pose.Value.Rot);

            foreach (var o in map.Values) if (o is Component c) Engine.Created(c);
            return map[original];
        }

        private static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = (GameObject)src.MemberwiseClone();
            go._id = System.Threading.Interlocked.Increment(ref s_nextId);
            go._isAsset = Engine.PrefabDepth > 0;
            go._scene = null;
            go._components = new List<Component>();
            map[src] = go;
            foreach (var comp in src._components)
            {
                // MemberwiseClone copies every field, private and non-serialized ones too, whereas
                // Unity's Instantiate copies only serialized data.
                var c = (Component)comp.MemberwiseClone();
                c._id = System.Threading.Interlocked.Increment(ref s_nextId);
                c._gameObject = go;
                c._awoken = c._pendingLoad = false;
                if (c is Behaviour b) b._started = b._onEnableCalled = false;
                map[comp] = c;
                go._components.Add(c);
            }
            go._transform = (Transform)map[src._transform];
            go._transform._parent = null;
            go._transform._children = new List<Transform>();
            foreach (var child in src._transform._children)
            {
                var cgo = CloneHierarchy(child._gameObject, map);
                cgo._transform._parent = go._transform;
                go._transform._children.Add(cgo._transform);
            }
            return go;
        }

        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Fields (also inside lists and arrays, which get their own copies) that point into the
        /// cloned hierarchy are made to point at the clones.</summary>
        private static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            FieldInfo[] fields;
            lock (s_fields)
                if (!s_fields.TryGetValue(c.GetType(), out fields))
                {
                    var list = new List<FieldInfo>();
                    for (var t = c.GetType(); t != typeof(Transform) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                        list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                    s_fields[c.GetType()] = fields = list.ToArray();
                }
            // Only arrays and List<> fields get new copies; other reference values, such as
            // instances of serializable classes, stay shared with the original, whereas Unity
            // copies serialized fields deeply.
            foreach (var f in fields)
            {
                var value = f.GetValue(c);
                switch (value)
                {
                    case Object o when map.TryGetValue(o, out var clone):
                        f.SetValue(c, clone);
                        break;
                    case Array array:
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var ce)) copy.SetValue(ce, i);
                        f.SetValue(c, copy);
                        break;
                    case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                        var newList = (IList)Activator.CreateInstance(value.GetType());
                        foreach (var item in list) newList.Add(item is Object io && map.TryGetValue(io, out var ci) ? ci : item);
                        f.SetValue(c, newList);
                        break;
                }
            }
        }

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of this frame, or after t seconds.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            lock (Engine.PendingDestroy) Engine.PendingDestroy.Add((obj, t > 0 ? Time.timeAsDouble + t : double.MinValue));
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        /// <summary>Moves a root GameObject (or a component's root object) out of scene unloading.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?._gameObject;
            if (go is null || go._destroyed) return;
            if (go._transform._parent is not null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (go._isAsset) return;
            go._scene?.Roots.Remove(go);
            Engine.DontDestroy.Roots.Add(go);
            go.SetScene(Engine.DontDestroy);
        }

        // ---- Find ----

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object =>
            (T)FindObjectOfType(typeof(T), includeInactive);

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object =>
            Find(typeof(T), includeInactive).Cast<T>().ToArray();

        public static Object FindObjectOfType(Type type, bool includeInactive = false) =>
            Find(type, includeInactive).FirstOrDefault();

        public static Object[] FindObjectsOfType(Type type, bool includeInactive = false) =>
            Find(type, includeInactive).ToArray();

        /// <summary>Live objects of a type: components of scene objects (active only unless asked), and other objects.</summary>
        private static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsInterface || type == typeof(Object))
                foreach (var go in Engine.AllGameObjects())
                {
                    if (!includeInactive && !go.activeInHierarchy) continue;
                    if (type.IsInstanceOfType(go)) yield return go;
                    foreach (var c in go._components.ToArray())
                        if (type.IsInstanceOfType(c) && !c._destroyed) yield return c;
                }
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) yield break;
            Object[] others;
            lock (Engine.Others) others = Engine.Others.Where(type.IsInstanceOfType).OrderBy(o => o._id).ToArray();
            foreach (var o in others) if (!o._destroyed) yield return o;
        }
    }

    /// <summary>Unity's error for using an object after it was destroyed.</summary>
    public class MissingReferenceException : Exception { }
}
