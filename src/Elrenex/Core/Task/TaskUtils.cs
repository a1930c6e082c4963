/*
 * Detects whether code runs on the thread that first initialized TaskUtils, and runs async work on
 * the thread pool, switching back afterward to the caller's kind of thread via UniTask.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Threading.Tasks;
namespace Elrenex.Core.Task
{
    public class TaskUtils
    {
        private static readonly int mainThreadId;
        static TaskUtils()
        {
            // Records whichever thread first touches TaskUtils; IsMainThread is only right if that
            // thread is the main thread.
            mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
        }
        public static bool IsMainThread()
        {
            return System.Threading.Thread.CurrentThread.ManagedThreadId == mainThreadId;
        }
        //This function preserve current thread execution context, 
        //if these code is executed in main thread, at the end still back to mainthread
        public async static System.Threading.Tasks.Task<TResult> RunWithContext<TResult>(Func<System.Threading.Tasks.Task<TResult>> work)
        {
            if (work == null)
            {
                throw new ArgumentNullException(nameof(work));
            }
            // Checked before Task.Run, because inside the lambda the code already runs on a pool
            // thread.
            bool isCurrentContextMainThread = IsMainThread();
            return await System.Threading.Tasks.Task.Run(async () =>
            {
                TResult res = await work();
                // Switches only after work has finished, inside the Task.Run delegate.
                if (isCurrentContextMainThread)
                {
                    await UniTask.SwitchToMainThread();
                }
                else
                {
                    await UniTask.SwitchToThreadPool();
                }
                return res;
            });
        }
    }
}
