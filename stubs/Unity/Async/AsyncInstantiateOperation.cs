// Stand-in for Unity's Object.InstantiateAsync result (AsyncInstantiateOperation<T>): the copy is made on the next frame; awaitable.
using System;
using System.Runtime.CompilerServices;
using UnityStandIn;

namespace UnityEngine
{
    public class AsyncInstantiateOperation<T> : AsyncOperation where T : Object
    {
        public T[] Result { get; private set; }

        internal static AsyncInstantiateOperation<T> Start(T original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var op = new AsyncInstantiateOperation<T>();
            Action tick = null;
            tick = () =>
            {
                UnityHost.EngineUpdate -= tick;
                // One Instantiate call makes the copy on the first engine update after Start;
                // Unity may spread the work over several frames.
                op.Result = new[] { Object.Instantiate(original) };
                op.Finish();
            };
            UnityHost.EngineUpdate += tick;
            return op;
        }

        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : INotifyCompletion
        {
            private readonly AsyncInstantiateOperation<T> op;
            public Awaiter(AsyncInstantiateOperation<T> op) { this.op = op; }
            public bool IsCompleted => op.isDone;
            public void OnCompleted(Action continuation) => op.completed += _ => continuation();
            public T[] GetResult() => op.Result;
        }
    }
}
