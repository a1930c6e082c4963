// Stand-in for Unity's Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections;
using System.Reflection;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>Something attached to a GameObject. A bare instance (made with new) has no GameObject:
    /// its lookups return null/empty.</summary>
    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken, _pendingLoad;
        internal int _order, _awakeSeq;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?._transform;
        public string tag { get => _gameObject?.tag; set { if (_gameObject is not null) _gameObject.tag = value; } }

        public T GetComponent<T>() => _gameObject is null ? default : _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject?.GetComponent(type);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => _gameObject is null ? new T[0] : _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject is null ? default : _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject is null ? new T[0] : _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => _gameObject is null ? default : _gameObject.GetComponentInParent<T>(includeInactive);
    }

    /// <summary>A component that can be enabled and disabled (OnEnable/OnDisable).</summary>
    public class Behaviour : Component
    {
        internal bool _enabled = true, _onEnableCalled, _started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_gameObject is null || _destroyed || !_awoken || !_gameObject.activeInHierarchy) return;
                if (value) Engine.Activate(this);
                else Engine.Deactivate(this, false);
            }
        }

        public bool isActiveAndEnabled => _enabled && _onEnableCalled && _gameObject is not null && _gameObject.activeInHierarchy;
    }

    /// <summary>Base of scripts: messages found by name, coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Creating a MonoBehaviour with new is accepted silently here; Unity logs a warning, since
        /// such an instance is not attached to any GameObject.
        /// </summary>
        public MonoBehaviour() { }

        /// <summary>Runs the routine at once up to its first yield, then once per frame as it asks.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (_gameObject is not null && !_gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            lock (Engine.Coroutines) Engine.Coroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Engine.FindMessage(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            var co = StartCoroutine(routine);
            if (co != null) co._methodName = methodName;
            return co;
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopCoroutine(IEnumerator routine) => StopWhere(c => c._root == routine);
        public void StopCoroutine(string methodName) => StopWhere(c => c._methodName == methodName);
        public void StopAllCoroutines() => StopWhere(c => true);

        private void StopWhere(Func<Coroutine, bool> match)
        {
            Coroutine[] all;
            lock (Engine.Coroutines) all = Engine.Coroutines.ToArray();
            foreach (var c in all) if (c._owner == this && match(c)) c.Stop();
        }
    }

    /// <summary>A data asset; Awake and OnEnable run when it is created.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }
}
