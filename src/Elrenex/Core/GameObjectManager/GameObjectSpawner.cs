/*
 * Wraps each clone request in a job on a private job manager, capped at maxConcurrentSpawns, and
 * reports outcomes through callbacks; waiting and stopping pass through to that same manager.
 */
using System;
using Cysharp.Threading.Tasks;
using Elrenex.Core.JobManager;
using UnityEngine;

namespace Elrenex.Core.GameObjectManager
{
    public class GameObjectSpawner
    {
        private readonly JobManager.JobManager jobManager;

        public GameObjectSpawner(int maxConcurrentSpawns = 1)
        {
            jobManager = new JobManager.JobManager(maxConcurrentSpawns);
        }

        public void SetMaxConcurrentJobs(int maxConcurrentJobs)
        {
            jobManager.SetMaxConcurrentJobs(maxConcurrentJobs);
        }
        
        public void Instantiate(
            GameObject original,
            Vector3 position,
            Quaternion rotation,
            Action<GameObject> onSpawnCompleted = null,
            Action<Exception> onSpawnFailed = null)
        {
            // A null original fails at once through onSpawnFailed, and no job is created or
            // queued.
            if (original == null)
            {
                onSpawnFailed?.Invoke(new ArgumentNullException(nameof(original)));
                return;
            }
            
            var spawnJob =
                jobManager.CreateJob(
                    async (progress, cancellationToken) =>
                    {
                        // Passing the token lets a cancelled job end during the 100 ms wait,
                        // before anything is cloned.
                        await UniTask.Delay(100, cancellationToken:cancellationToken);
                        return UnityEngine.Object.Instantiate(original, position, rotation);
                    },
                    name: " " + original.name);

            // The handlers are attached before enqueueing so they are in place however soon the
            // job runs.
            spawnJob.Completed += () =>
            {
                // If Result is not a GameObject, onSpawnCompleted is not called at all.
                if (spawnJob.Result is GameObject gameObject)
                    onSpawnCompleted?.Invoke(gameObject);
            };

            spawnJob.Error += exception => { onSpawnFailed?.Invoke(exception); };

            jobManager.EnqueueJob(spawnJob);
        }

        public async UniTask WaitForAllSpawnsToComplete()
        {
            await jobManager.WaitForAllJobsToComplete();
        }

        public void StopAllSpawns()
        {
            jobManager.StopAllJobs();
        }
    }
}
