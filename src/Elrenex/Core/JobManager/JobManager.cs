/*
 * A first-in first-out job queue with a cap on concurrency. EnqueueJob adds a job, StartQueuedJobs
 * starts queued jobs until the running count reaches the cap, and each finished job lowers the
 * count and starts the next one. All jobs share one cancellation source, which StopAllJobs cancels
 * and then replaces, so jobs started later get a fresh token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Elrenex.Core.JobManager
{
    /// <summary>
    /// Runs queued jobs in order, at most a set number at once.
    /// </summary>
    public class JobManager
    {
        private readonly Queue<Job> queue = new Queue<Job>();
        private CancellationTokenSource stopSource = new CancellationTokenSource();
        private int maxConcurrentJobs;
        private int runningJobs;
        /// <summary>
        /// Incremented atomically, so ids start at 1 and no two jobs of this manager share one.
        /// </summary>
        private int lastJobId;

        public JobManager(int maxConcurrentJobs = 1)
        {
            SetMaxConcurrentJobs(maxConcurrentJobs);
        }

        public void SetMaxConcurrentJobs(int maxConcurrentJobs)
        {
            // A limit of 0 or less becomes 1; raising the limit starts waiting jobs at once.
            this.maxConcurrentJobs = Math.Max(1, maxConcurrentJobs);
            StartQueuedJobs();
        }

        public Job CreateJob(Func<IProgress<float>, CancellationToken, UniTask<object>> work, string name)
        {
            return new Job(Interlocked.Increment(ref lastJobId), work);
        }

        public void EnqueueJob(Job job)
        {
            queue.Enqueue(job);
            StartQueuedJobs();
        }

        public async UniTask WaitForAllJobsToComplete()
        {
            await UniTask.WaitUntil(() => queue.Count == 0 && runningJobs == 0);
        }

        /// <summary>
        /// Cancels the running jobs and drops the queued ones; each reports an OperationCanceledException.
        /// </summary>
        public void StopAllJobs()
        {
            var dropped = queue.ToArray();
            queue.Clear();
            // The source is cancelled before it is replaced, so running jobs see a cancelled token
            // while jobs queued later get the new one.
            stopSource.Cancel();
            stopSource = new CancellationTokenSource();
            foreach (var job in dropped)
            {
                // Dropped jobs fail only after the queue is cleared, so work that an Error handler
                // enqueues is kept.
                job.Fail(new OperationCanceledException());
            }
        }

        private void StartQueuedJobs()
        {
            while (runningJobs < maxConcurrentJobs && queue.Count > 0)
            {
                Run(queue.Dequeue(), stopSource.Token);
            }
        }

        /// <summary>
        /// An async void method, so errors are caught here and reach callers only through the job's
        /// Fail.
        /// </summary>
        private async void Run(Job job, CancellationToken cancellationToken)
        {
            runningJobs++;
            try
            {
                // A job started with a token that is already cancelled fails at once, without
                // running its work.
                cancellationToken.ThrowIfCancellationRequested();
                job.Complete(await job.Work(job, cancellationToken));
            }
            catch (Exception exception)
            {
                job.Fail(exception);
            }
            finally
            {
                runningJobs--;
                // Starting the next job in finally keeps the queue moving whether the job
                // completed or failed.
                StartQueuedJobs();
            }
        }
    }
}
