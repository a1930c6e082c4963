/*
 * Describes one file download: the URL, the target path and an optional progress reporter that
 * DownloadManager also feeds. Its name is the file name part of the target path.
 */
using System;
using System.IO;

namespace Elrenex.Core.Download.Request
{
    /// <summary>
    /// One URL saved into a file.
    /// </summary>
    public class FileDownloadRequest : DownloadRequest
    {
        public FileDownloadRequest(string url, string filePath, IProgress<float> progress)
        {
            Url = url;
            FilePath = filePath;
            Progress = progress;
        }

        public string Url { get; }
        public string FilePath { get; }
        public IProgress<float> Progress { get; }
        public override string Name => Path.GetFileName(FilePath);
    }
}
