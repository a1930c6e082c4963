// Stand-in for Unity's GameObject: components, activation, tags, lookup by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>A named node holding components; always has a Transform.</summary>
    public sealed class GameObject : Object
    {
        internal List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal SceneData _scene;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            _name = name;
            _isAsset = Engine.PrefabDepth > 0;
            _scene = Engine.TargetScene;
            _scene?.Roots.Add(this);
            if (_isAsset) Engine.AssetObjects.Add(this);
            _transform = new Transform { _gameObject = this };
            _components.Add(_transform);
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored; Unity accepts only layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag; Unity throws when the tag is not defined in the Tag
        /// Manager.
        /// </summary>
        public string tag { get => _tag; set => _tag = value; }
        public bool CompareTag(string tag) => _tag == tag;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (_transform._parent is null || _transform._parent._gameObject.activeInHierarchy);
        public Scene scene => _scene == null ? default : new Scene(_scene.Handle);

        /// <summary>Activates/deactivates; OnEnable/OnDisable run down the hierarchy as its state changes.</summary>
        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool before = activeInHierarchy;
            if (before && !_destroyed) Engine.DeactivateHierarchy(this);
            _activeSelf = value;
            if (!before && activeInHierarchy && !_destroyed) Engine.ActivateHierarchy(this);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds a component (and the ones its [RequireComponent] asks for); Awake/OnEnable run at once when active.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            if (c is Transform newTransform) { ReplaceTransform(newTransform); return c; }
            _components.Add(c);
            Engine.Created(c);
            return c;
        }

        /// <summary>A Transform subclass (RectTransform) takes the place of the plain Transform.</summary>
        private void ReplaceTransform(Transform t)
        {
            var old = _transform;
            t._parent = old._parent;
            t._children = old._children;
            t._localPosition = old._localPosition; t._localRotation = old._localRotation; t._localScale = old._localScale;
            if (t._parent is not null) t._parent._children[t._parent._children.IndexOf(old)] = t;
            foreach (var child in t._children) child._parent = t;
            _components[_components.IndexOf(old)] = t;
            _transform = t;
            old._destroyed = true;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed);
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T[] GetComponents<T>() => _components.Where(c => c is T && !c._destroyed).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => _components.Where(c => type.IsInstanceOfType(c) && !c._destroyed).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => InChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => InChildren(type, includeInactive).ToArray();

        public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (var t = _transform; t is not null; t = t._parent)
                if (includeInactive || t._gameObject.activeInHierarchy) found.AddRange(t._gameObject.GetComponents<T>());
            return found.ToArray();
        }

        private IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            foreach (var go in Hierarchy(includeInactive))
                foreach (var c in go._components)
                    if (type.IsInstanceOfType(c) && !c._destroyed) yield return c;
        }

        /// <summary>This object and its descendants, depth first (inactive ones only when asked).</summary>
        internal IEnumerable<GameObject> Hierarchy(bool includeInactive = true)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in _transform._children.ToArray())
                foreach (var go in child._gameObject.Hierarchy(includeInactive)) yield return go;
        }

        internal void SetScene(SceneData scene)
        {
            foreach (var go in Hierarchy()) go._scene = scene;
        }

        // ---- lookup ----

        /// <summary>An active GameObject by name, or by path "a/b" ("/a/b" starts at a root).</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            bool rootOnly = name.StartsWith("/");
            if (rootOnly) parts = parts.Skip(1).ToArray();
            var starts = rootOnly ? Engine.AllRoots() : Engine.AllGameObjects();
            foreach (var go in starts)
            {
                if (go._name != parts[0] || !go.activeInHierarchy) continue;
                if (parts.Length == 1) return go;
                var t = go._transform.Find(string.Join("/", parts.Skip(1)));
                if (t is not null && t._gameObject.activeInHierarchy) return t._gameObject;
            }
            return null;
        }
    }
}
