using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Elrenex.Unity.AsyncOperations
{
    public static class AsyncOperationHandleExtensions
    {
        /// <summary>
        /// Waits for the handle, unlike handle.Task throwing when the operation failed, and stops
        /// waiting when the token is cancelled (the operation itself goes on).
        /// </summary>
        public static async Task<T> AsTask<T>(this AsyncOperationHandle<T> handle, IProgress<float> progress, CancellationToken cancellationToken)
        {
            await handle.Task.WaitAsync(cancellationToken);

            if (handle.Status == AsyncOperationStatus.Failed)
            {
                throw handle.OperationException ?? new Exception("Addressable operation failed");
            }

            progress?.Report(1f);
            return handle.Result;
        }
    }
}
