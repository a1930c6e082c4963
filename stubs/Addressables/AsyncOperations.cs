// Stand-in for Unity Addressables' operation handles (ResourceManagement.AsyncOperations): reference-counted operations, handles that go invalid on release.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct DownloadStatus
    {
        public long TotalBytes;
        public long DownloadedBytes;
        public bool IsDone;
        public float Percent => TotalBytes > 0 ? Mathf.Clamp01((float)DownloadedBytes / TotalBytes) : (IsDone ? 1f : 0f);
    }

    /// <summary>One operation of the stand-in: finished by Addressables' frame pump (never inside the call that starts it).</summary>
    internal class AsyncOp
    {
        internal int Version;
        internal int RefCount = 1;
        internal AsyncOperationStatus Status;
        internal object Result;
        internal Exception Error;
        internal bool IsDone;
        internal long TotalBytes, DownloadedBytes;
        internal readonly List<AsyncOp> Deps = new();
        internal Func<AsyncOp, bool> Tick;     // polled once a frame until it returns true
        internal Action<AsyncOp> Destroyed;    // runs when the last reference is released
        readonly TaskCompletionSource<object> done = new(TaskCreationOptions.RunContinuationsAsynchronously);

        internal Task<object> Task => done.Task;

        internal void Succeed(object result) { Result = result; Status = AsyncOperationStatus.Succeeded; Finish(); }

        internal void Fail(Exception error) { Error = error; Status = AsyncOperationStatus.Failed; Finish(); }

        void Finish()
        {
            IsDone = true;
            // As in Unity, the task never faults: a failure shows only in Status and OperationException.
            done.TrySetResult(Result);
        }

        internal DownloadStatus GetDownloadStatus()
        {
            var status = new DownloadStatus { TotalBytes = TotalBytes, DownloadedBytes = Interlocked.Read(ref DownloadedBytes), IsDone = IsDone };
            foreach (var dep in Deps)
            {
                var d = dep.GetDownloadStatus();
                status.TotalBytes += d.TotalBytes;
                status.DownloadedBytes += d.DownloadedBytes;
            }
            return status;
        }

        internal void Release()
        {
            if (--RefCount > 0) return;
            Version++;
            Destroyed?.Invoke(this);
            Result = null;
            foreach (var dep in Deps) dep.Release();
        }
    }

    /// <summary>
    /// This untyped handle has no Result, Task, Completed event or WaitForCompletion in this stub,
    /// unlike Unity's.
    /// </summary>
    public struct AsyncOperationHandle
    {
        internal readonly AsyncOp op;
        internal readonly int version;

        internal AsyncOperationHandle(AsyncOp op, int version) { this.op = op; this.version = version; }

        internal AsyncOp Op => IsValid() ? op : throw new Exception("Attempting to use an invalid operation handle");

        public bool IsValid() => op != null && op.Version == version;
        public bool IsDone => Op.IsDone;
        public AsyncOperationStatus Status => Op.Status;
        public Exception OperationException => Op.Error;
        public DownloadStatus GetDownloadStatus() => Op.GetDownloadStatus();
    }

    /// <summary>
    /// This typed handle has no Completed event, PercentComplete or WaitForCompletion, unlike
    /// Unity's; completion shows only through IsDone, Status or Task.
    /// </summary>
    public struct AsyncOperationHandle<TObject>
    {
        internal readonly AsyncOp op;
        internal readonly int version;

        internal AsyncOperationHandle(AsyncOp op) { this.op = op; version = op.Version; }

        internal AsyncOp Op => IsValid() ? op : throw new Exception("Attempting to use an invalid operation handle");

        public bool IsValid() => op != null && op.Version == version;
        public bool IsDone => Op.IsDone;
        public AsyncOperationStatus Status => Op.Status;
        public TObject Result => Op.Result is TObject result ? result : default;
        public Exception OperationException => Op.Error;
        public Task<TObject> Task => Typed(Op);

        static async Task<TObject> Typed(AsyncOp op) => await op.Task is TObject result ? result : default;

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle(handle.op, handle.version);
    }
}
