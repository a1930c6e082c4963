using System.Threading.Tasks;
using UnityStandIn;
using Xunit;

namespace Elrenex.Tests.Api
{
    /// <summary>
    /// After UnityHost.Boot, awaits resume on the engine's main thread, so a test waits for a task
    /// by running frames, as the program does.
    /// </summary>
    internal static class Frames
    {
        public static T Await<T>(Task<T> task)
        {
            Assert.True(UnityHost.RunUntil(() => task.IsCompleted, 10));
            return task.GetAwaiter().GetResult();
        }

        public static void Await(Task task)
        {
            Assert.True(UnityHost.RunUntil(() => task.IsCompleted, 10));
            task.GetAwaiter().GetResult();
        }
    }
}
