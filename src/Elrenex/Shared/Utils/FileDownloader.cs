using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace Elrenex.Shared.Utils
{
    /// <summary>
    /// Downloads a URL (http or file) into a file, reporting progress 0-1.
    /// </summary>
    public class FileDownloader
    {
        public async Task DownloadAsync(string url, string filePath, IProgress<float> progress)
        {
            var directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            using (var request = new UnityWebRequest(url, "GET", new DownloadHandlerFile(filePath) { removeFileOnAbort = true }, null))
            {
                var operation = request.SendWebRequest();
                while (!operation.isDone)
                {
                    progress?.Report(request.downloadProgress);
                    await Task.Yield();
                }

                if (request.result != UnityWebRequest.Result.Success)
                {
                    // The error page the server sent must not stand at the target path as if downloaded.
                    File.Delete(filePath);
                    throw new IOException($"Download failed: {url} - {request.error}");
                }

                progress?.Report(1f);
            }
        }
    }
}
