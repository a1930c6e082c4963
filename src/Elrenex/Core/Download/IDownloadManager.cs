namespace Elrenex.Core.Download
{
    using System;
    using System.Threading.Tasks;

    public interface IDownloadManager
    {
        /// <summary>Job id and progress 0-1.</summary>
        event Action<int, float> DownloadProgressChanged;
        /// <summary>Job id, success, job name.</summary>
        event Action<int, bool, string> DownloadCompleted;
        /// <summary>Job id, job name, error message.</summary>
        event Action<int, string, string> DownloadFailed;

        /// <summary>Queues the download and returns its job id.</summary>
        int Enqueue(DownloadRequest request);

        /// <summary>Completes when the job is done; throws the job's error when it failed.</summary>
        Task WaitAsync(int jobId);
    }
}
