// Stand-in for Unity's coroutine types: Coroutine, yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>A running coroutine: a stack of nested enumerators stepped by the player loop.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _root;
        internal string _methodName;
        internal bool _done, _endOfFrame;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private double _resumeAt;
        private int _frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _root = routine;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            _done = true;
            lock (Engine.Coroutines) Engine.Coroutines.Remove(this);
        }

        /// <summary>Whether what it waits for is over (never in the frame it yielded).</summary>
        internal bool Ready => _frame < Time.frameCount && _wait switch
        {
            WaitForSeconds _ => Time.timeAsDouble >= _resumeAt,
            Coroutine c => c._done,
            AsyncOperation op => op.isDone,
            _ => true,
        };

        /// <summary>Runs until the next yield; nested enumerators (and custom yield instructions) run inside.</summary>
        internal void Step()
        {
            while (!_done)
            {
                var top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, _owner); Stop(); return; }
                if (_done) return;
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested) { _stack.Push(nested); continue; }
                _wait = current;
                _frame = Time.frameCount;
                if (current is WaitForSeconds w) _resumeAt = Time.timeAsDouble + w.m_Seconds;
                _endOfFrame = current is WaitForEndOfFrame;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A yield that waits while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    /// <summary>An engine operation that completes later (scene loads, Resources.LoadAsync, web requests).</summary>
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;

        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        /// <summary>Raised when done; a handler added after that runs at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else _completed += value; }
            remove => _completed -= value;
        }

        /// <summary>Marks the operation done (progress 1) and raises completed.</summary>
        protected internal void Finish()
        {
            if (isDone) return;
            isDone = true;
            progress = 1f;
            var handlers = _completed;
            _completed = null;
            try { handlers?.Invoke(this); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>Result of Resources.LoadAsync.</summary>
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
