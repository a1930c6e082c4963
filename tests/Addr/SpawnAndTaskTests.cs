/*
 * Covers the throttled game-object spawner and the task helper that runs work off the main thread.
 * The spawner test queues copies, checks how a null original is reported, waits for all spawns,
 * then lowers the concurrency limit and stops pending spawns to see them cancelled. The context
 * test records which thread the work and the continuation run on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elrenex.Core.GameObjectManager;
using Elrenex.Core.Task;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Elrenex.Tests.Addr
{
    public class SpawnAndTaskTests
    {
        [Fact]
        public void SpawnerCopiesInTurnAndStopCancelsTheRest()
        {
            UnityHost.Boot();
            var original = new GameObject("Tree");
            var spawner = new GameObjectSpawner(2);
            var spawned = new List<GameObject>();
            var errors = new List<Exception>();
            for (var i = 0; i < 3; i++)
                spawner.Instantiate(original, new Vector3(i, 0, 0), Quaternion.identity, spawned.Add, errors.Add);
            // A null original is reported through the error callback as ArgumentNullException, and
            // at this point it is the only error.
            spawner.Instantiate(null, Vector3.zero, Quaternion.identity, spawned.Add, errors.Add);
            Assert.IsType<ArgumentNullException>(Assert.Single(errors));

            Func<Task> wait = async () => await spawner.WaitForAllSpawnsToComplete();
            ScopedAddressableTests.Await(wait());
            // Completion order is not asserted, so the x positions are sorted before comparing.
            Assert.Equal(new[] { 0f, 1f, 2f }, spawned.ConvertAll(g => g.transform.position.x).OrderBy(x => x));

            spawner.SetMaxConcurrentJobs(1);
            spawner.Instantiate(original, Vector3.zero, Quaternion.identity, spawned.Add, errors.Add);
            spawner.Instantiate(original, Vector3.zero, Quaternion.identity, spawned.Add, errors.Add);
            // With one job allowed, StopAllSpawns is expected to cancel both newly queued copies
            // before either runs.
            spawner.StopAllSpawns();
            UnityHost.RunFrames(20);

            // spawned stays at the 3 copies from the first batch, while errors grows from 1 to 3:
            // the null error plus two cancellations.
            Assert.Equal(3, spawned.Count);
            Assert.Equal(3, errors.Count);
            Assert.All(errors.GetRange(1, 2), e => Assert.IsAssignableFrom<OperationCanceledException>(e));
        }

        [Fact]
        public void RunWithContextWorksOffTheMainThreadAndComesBack()
        {
            UnityHost.Boot();
            // Starting at true means the check below only passes if the work ran and saw a thread
            // other than the main one.
            var workOnMainThread = true;
            async Task<(int, bool)> Caller()
            {
                var result = await TaskUtils.RunWithContext(async () =>
                {
                    workOnMainThread = TaskUtils.IsMainThread();
                    await Task.Delay(10);
                    return 42;
                });
                // The second value checks that the await resumed on the main thread after the
                // off-thread work.
                return (result, TaskUtils.IsMainThread());
            }

            Assert.True(TaskUtils.IsMainThread());
            Assert.Equal((42, true), ScopedAddressableTests.Await(Caller()));
            Assert.False(workOnMainThread);
        }
    }
}
