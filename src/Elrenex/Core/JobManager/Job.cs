/*
 * A queued unit of work with an id, a work delegate and three events. JobManager runs the delegate
 * with the job itself as the progress sink, then calls Complete or Fail, and each raises its
 * matching event.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Elrenex.Core.JobManager
{
    /// <summary>
    /// A unit of work run by a JobManager. The work reports progress through the job itself.
    /// </summary>
    public class Job : IProgress<float>
    {
        /// <summary>
        /// Gets the progress sink and the cancellation token; the object it returns becomes Result
        /// through Complete.
        /// </summary>
        internal readonly Func<IProgress<float>, CancellationToken, UniTask<object>> Work;

        internal Job(int id, Func<IProgress<float>, CancellationToken, UniTask<object>> work)
        {
            Id = id;
            Work = work;
        }

        public int Id { get; }
        public object Result { get; private set; }

        public event Action<float> ProgressChanged;
        public event Action Completed;
        public event Action<Exception> Error;

        public void Report(float value)
        {
            ProgressChanged?.Invoke(value);
        }

        internal void Complete(object result)
        {
            Result = result;
            Completed?.Invoke();
        }

        /// <summary>
        /// Result is left unset when the job fails.
        /// </summary>
        internal void Fail(Exception exception)
        {
            Error?.Invoke(exception);
        }
    }
}
