// Stand-in for Unity.Collections, Unity.Jobs and Unity.Burst: NativeArray over one shared managed array, jobs run inline.
using System;

namespace Unity.Collections
{
    public enum Allocator { TempJob, Persistent }

    /// <summary>Copies of the struct (as job structs are copied) share the same array.</summary>
    public struct NativeArray<T> : IDisposable where T : struct
    {
        T[] _array;

        public NativeArray(int length, Allocator allocator) { _array = new T[length]; }
        public NativeArray(T[] array, Allocator allocator) { _array = (T[])array.Clone(); }

        public T this[int index]
        {
            get => _array[index];
            set => _array[index] = value;
        }

        public int Length => _array?.Length ?? 0;
        public bool IsCreated => _array != null;
        public void Dispose() { _array = null; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableParallelForRestrictionAttribute : Attribute { }
}

namespace Unity.Jobs
{
    public interface IJob { void Execute(); }
    public interface IJobParallelFor { void Execute(int index); }

    /// <summary>Jobs finish inside Schedule, so Complete has nothing left to wait for.</summary>
    public struct JobHandle
    {
        public void Complete() { }
    }

    public static class IJobExtensions
    {
        /// <summary>
        /// Runs the job at once on this thread, ignoring dependsOn; Unity queues it for worker
        /// threads after that dependency.
        /// </summary>
        public static JobHandle Schedule<T>(this T job, JobHandle dependsOn = default) where T : struct, IJob
        {
            job.Execute();
            return default;
        }
    }

    public static class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T job, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default)
            where T : struct, IJobParallelFor
        {
            // Indices run in order here, batch size ignored; Unity spreads batches over worker
            // threads.
            for (int i = 0; i < arrayLength; i++) job.Execute(i);
            return default;
        }
    }
}

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class BurstCompileAttribute : Attribute { }
}
