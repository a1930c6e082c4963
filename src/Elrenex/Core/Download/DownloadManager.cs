/*
 * Turns download requests into jobs on a private JobManager, which starts only a few at once, and
 * passes each job's progress, completion and error on as this manager's events, tagged with the
 * job id. Enqueue also keeps a completion source per job id, so WaitAsync can await how a job
 * ended. RunAsync picks the downloader by the request's runtime type. Addressable requests go to
 * the scoped loader when alias and key parse as a scoped key, and otherwise to the shared
 * addressable loader. File requests go to a new FileDownloader.
 */
namespace Elrenex.Core.Download
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Elrenex._App.Core.Addressable;
    using Elrenex.Core.Addressable;
    using Elrenex.Core.Download.Request;
    using Elrenex.Shared.Utils;
    using Elrenex.Unity.Addressable;

    /// <summary>
    /// Runs downloads as JobManager jobs, a few at a time, and reports them by job id.
    /// </summary>
    public class DownloadManager : IDownloadManager
    {
        private readonly JobManager.JobManager jobManager;
        private readonly MultiProjectAddressableLoader addressableLoader;
        /// <summary>
        /// One completion source per enqueued job, keyed by job id. The job's Completed sets it to
        /// true and its Error sets the exception, so the task from WaitAsync ends the same way the
        /// job did.
        /// </summary>
        private readonly Dictionary<int, TaskCompletionSource<bool>> jobsDone = new Dictionary<int, TaskCompletionSource<bool>>();

        public event Action<int, float> DownloadProgressChanged;
        public event Action<int, bool, string> DownloadCompleted;
        public event Action<int, string, string> DownloadFailed;

        public DownloadManager(MultiProjectAddressableLoader addressableLoader, int maxConcurrentDownloads = 4)
        {
            this.addressableLoader = addressableLoader;
            // The limit is passed to JobManager, which raises any value below 1 to 1.
            jobManager = new JobManager.JobManager(maxConcurrentDownloads);
        }

        public int Enqueue(DownloadRequest request)
        {
            var job = jobManager.CreateJob(async (progress, cancellationToken) =>
            {
                // The work starts after Enqueue has returned, so callers can register the job id
                // before its first event.
                await Task.Yield();
                await RunAsync(request, progress, cancellationToken);
                return null;
            }, request.Name);
            // RunContinuationsAsynchronously stops code awaiting WaitAsync from running inline
            // inside the job's Completed or Error handler.
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            jobsDone[job.Id] = done;
            job.ProgressChanged += value =>
            {
                // Progress goes to the manager-wide event and, for a file request, also to the
                // reporter that came with the request.
                DownloadProgressChanged?.Invoke(job.Id, value);
                (request as FileDownloadRequest)?.Progress?.Report(value);
            };
            job.Completed += () =>
            {
                DownloadCompleted?.Invoke(job.Id, true, request.Name);
                done.TrySetResult(true);
            };
            job.Error += exception =>
            {
                DownloadFailed?.Invoke(job.Id, request.Name, exception.Message);
                done.TrySetException(exception);
            };
            jobManager.EnqueueJob(job);
            return job.Id;
        }

        public Task WaitAsync(int jobId)
        {
            // An id that Enqueue never returned gets an already completed task, not an error.
            return jobsDone.TryGetValue(jobId, out var done) ? done.Task : Task.CompletedTask;
        }

        private Task RunAsync(DownloadRequest request, IProgress<float> progress, CancellationToken cancellationToken)
        {
            switch (request)
            {
                case AddressableDownloadRequest addressable:
                    // Alias and key are joined as "alias#key" only to test whether they form a
                    // scoped key; with alias "A" and key "B" the parser sees "A#B".
                    return ScopedKeyParser.TryParseScopedKey($"{addressable.CatalogAlias}#{addressable.Key}", out var scopedKey)
                        ? ScopedAddressableAssetLoader.DownloadAsync(addressable.CatalogAlias, addressable.Key, scopedKey, progress, cancellationToken)
                        : addressableLoader.DownloadAsync(addressable.CatalogAlias, addressable.Key, progress, cancellationToken);
                case FileDownloadRequest file:
                    // Only the URL, the path and the progress reporter are passed on; the job's
                    // cancellation token is not.
                    return new FileDownloader().DownloadAsync(file.Url, file.FilePath, progress);
                default:
                    // This throw happens inside the job's work, after Enqueue has returned, so it
                    // comes out through the job's Error event and DownloadFailed, not from
                    // Enqueue.
                    throw new ArgumentException($"Unknown download request {request.GetType().Name}");
            }
        }
    }
}
