// Stand-in for Cysharp UniTask: UniTask/UniTask<T> as thin wrappers over Task (async builders, Delay, WaitUntil, thread switches, Forget, GetCancellationTokenOnDestroy).
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityStandIn;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// An awaitable over a Task; awaiting it on the main thread resumes there (the Task awaiter
    /// captures the host's main-thread context).
    /// </summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly Task _task;

        public UniTask(Task task) { _task = task; }

        internal Task AsTaskOrCompleted => _task ?? Task.CompletedTask;

        public TaskAwaiter GetAwaiter() => AsTaskOrCompleted.GetAwaiter();

        public static UniTask Delay(int millisecondsDelay, CancellationToken cancellationToken = default)
        {
            // Waits wall-clock time through Task.Delay, unlike UniTask, whose Delay by default
            // counts scaled game time (Time.timeScale applies) and completes on a player-loop
            // update.
            return new UniTask(Task.Delay(millisecondsDelay, cancellationToken));
        }

        /// <summary>Completes on the first frame (engine update) on which predicate is true.</summary>
        public static UniTask WaitUntil(Func<bool> predicate, CancellationToken cancellationToken = default)
        {
            var tcs = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            var registration = cancellationToken.Register(() => tcs.TrySetCanceled(cancellationToken));
            Action check = null;
            check = () =>
            {
                if (!tcs.Task.IsCompleted)
                {
                    try
                    {
                        if (!predicate()) return;
                        tcs.TrySetResult();
                    }
                    catch (Exception e)
                    {
                        tcs.TrySetException(e);
                    }
                }
                UnityHost.EngineUpdate -= check;
                registration.Dispose();
            };
            UnityHost.EngineUpdate += check;
            return new UniTask(tcs.Task);
        }

        public static SwitchToMainThreadAwaitable SwitchToMainThread() => default;

        public static SwitchToThreadPoolAwaitable SwitchToThreadPool() => default;
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly Task<T> _task;

        public UniTask(Task<T> task) { _task = task; }

        internal Task<T> AsTaskOrDefault => _task ?? Task.FromResult(default(T));

        public TaskAwaiter<T> GetAwaiter() => AsTaskOrDefault.GetAwaiter();
    }

    /// <summary>Continues on the main thread: at once when already there, else on the next pump of its context.</summary>
    public readonly struct SwitchToMainThreadAwaitable
    {
        public Awaiter GetAwaiter() => default;

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => UnityHost.IsMainThread;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => UnityHost.MainThreadSynchronizationContext.Post(_ => continuation(), null);
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    /// <summary>Always continues on a thread-pool thread (no synchronization context there).</summary>
    public readonly struct SwitchToThreadPoolAwaitable
    {
        public Awaiter GetAwaiter() => default;

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => false;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => ThreadPool.QueueUserWorkItem(_ => continuation());
            public void UnsafeOnCompleted(Action continuation) => ThreadPool.UnsafeQueueUserWorkItem(_ => continuation(), null);
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        private AsyncTaskMethodBuilder _builder;

        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { _builder = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(_builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);
        public void SetResult() => _builder.SetResult();
        public void SetException(Exception exception) => _builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
            => _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private AsyncTaskMethodBuilder<T> _builder;

        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { _builder = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>(_builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => _builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);
        public void SetResult(T result) => _builder.SetResult(result);
        public void SetException(Exception exception) => _builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
            => _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public static class UniTaskExtensions
    {
        /// <summary>Runs the task unobserved; a fault is logged with Debug.LogException, a cancellation is dropped.</summary>
        public static void Forget(this UniTask task)
        {
            task.AsTaskOrCompleted.ContinueWith(t => Debug.LogException(t.Exception.InnerException),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>A token cancelled when the component's GameObject is destroyed.</summary>
        public static CancellationToken GetCancellationTokenOnDestroy(this Component component)
        {
            var trigger = component.GetComponent<AsyncDestroyTrigger>();
            if (trigger == null) trigger = component.gameObject.AddComponent<AsyncDestroyTrigger>();
            return trigger.Token;
        }
    }

    /// <summary>Added to a GameObject by GetCancellationTokenOnDestroy; cancels its token in OnDestroy.</summary>
    public sealed class AsyncDestroyTrigger : MonoBehaviour
    {
        private readonly CancellationTokenSource _source = new CancellationTokenSource();

        public CancellationToken Token => _source.Token;

        /// <summary>
        /// The token is cancelled only when Unity calls OnDestroy; UniTask's trigger also watches,
        /// through the player loop, an object whose Awake never ran, so that its destruction still
        /// cancels.
        /// </summary>
        private void OnDestroy() => _source.Cancel();
    }
}
