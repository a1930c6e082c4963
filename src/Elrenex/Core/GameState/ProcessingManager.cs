/*
 * A base component for world loading. It tracks download-and-spawn jobs by string id, works out a
 * settled percentage from their statuses, and raises progress and all-done events when a subclass
 * calls it. A job is created at its first status update, so a subclass can report any id without
 * registering it first. Spawns run on a separate JobManager capped at four at once, and their
 * failures are only logged.
 */
namespace Elrenex.Core.GameState
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Cysharp.Threading.Tasks;
    using UnityEngine;

    /// <summary>
    /// Keeps the jobs of a world's downloads and spawns, their overall percent and progress
    /// events, and a queue that spawns a few objects at a time.
    /// </summary>
    public class ProcessingManager : MonoBehaviour
    {
        private const int MaxConcurrentSpawns = 4;

        protected readonly Dictionary<string, ProcessingJob> jobsById = new Dictionary<string, ProcessingJob>();
        protected float downloadPercent;

        private readonly JobManager.JobManager spawnJobs = new JobManager.JobManager(MaxConcurrentSpawns);

        public event Action<DownloadProgressInfo> OnUpdateDownloadProgress;
        public event Action OnAllDownloadsCompleted;

        protected void UpdateJobStatus(string jobId, WorldObjectStatus status)
        {
            GetOrAddJob(jobId).Status = status;
        }

        protected void UpdateJobStatus(string jobId, string jobName, WorldObjectStatus status)
        {
            var job = GetOrAddJob(jobId);
            job.JobName = jobName;
            job.Status = status;
        }

        private ProcessingJob GetOrAddJob(string jobId)
        {
            if (!jobsById.TryGetValue(jobId, out var job))
            {
                // A new job's name is its id until the three-argument UpdateJobStatus sets a name.
                job = new ProcessingJob { JobID = jobId, JobName = jobId };
                jobsById[jobId] = job;
            }

            return job;
        }

        /// <summary>
        /// Percent (0-100) of the jobs whose download has finished or failed.
        /// </summary>
        protected void CalculateDownloadPercentage()
        {
            // With 4 jobs, 3 of them at DOWNLOADED or later or at DOWNLOAD_FAILED, the result is
            // 100 * 3 / 4 = 75; an empty map gives 0.
            downloadPercent = jobsById.Count == 0 ? 0f : 100f * jobsById.Values.Count(IsDownloadSettled) / jobsById.Count;
        }

        protected void CheckAllDownloadsCompleted()
        {
            // An empty job map never counts as all done; while all jobs stay settled, the event is
            // raised again on each call.
            if (jobsById.Count > 0 && jobsById.Values.All(IsDownloadSettled))
            {
                OnAllDownloadsCompleted?.Invoke();
            }
        }

        private static bool IsDownloadSettled(ProcessingJob job)
        {
            // A job whose spawn failed still counts as settled, because its download had finished.
            return job.Status >= WorldObjectStatus.DOWNLOADED || job.Status == WorldObjectStatus.DOWNLOAD_FAILED;
        }

        protected void RaiseUpdateDownloadProgress(DownloadProgressInfo info)
        {
            OnUpdateDownloadProgress?.Invoke(info);
        }

        protected void EnqueueGameObjectSpawn(Func<Task<AddressableSpawnResult>> spawn)
        {
            // The awaited spawn result becomes the job's Result; the progress sink and
            // cancellation token are not passed to the spawn delegate.
            var job = spawnJobs.CreateJob(async (progress, cancellationToken) => await spawn(), name: "spawn");
            job.Error += exception => Debug.LogError($"[ProcessingManager] Spawn failed: {exception}");
            spawnJobs.EnqueueJob(job);
        }
    }
}
