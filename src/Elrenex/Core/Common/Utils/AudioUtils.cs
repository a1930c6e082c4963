/*
 * Loads an audio file from disk into an AudioClip through a UnityWebRequest on its file URI and
 * reports the outcome only through the two callbacks; the task itself completes normally when the
 * request fails.
 */
namespace Elrenex.Core.Common.Utils
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using UnityEngine;
    using UnityEngine.Networking;

    public static class AudioUtils
    {
        /// <summary>
        /// Loads a local audio file (type from its extension) and hands the clip to onLoaded, or
        /// the error to onFailed.
        /// </summary>
        public static async Task LoadAudioClip(string filePath, Action<AudioClip> onLoaded, Action<Exception> onFailed)
        {
            // Extensions are matched case-insensitively, and any other extension is requested as
            // AudioType.UNKNOWN.
            var audioType = Path.GetExtension(filePath).ToLowerInvariant() switch
            {
                ".mp3" => AudioType.MPEG,
                ".wav" => AudioType.WAV,
                ".ogg" => AudioType.OGGVORBIS,
                _ => AudioType.UNKNOWN
            };

            // The path is made absolute and turned into a file URI, so a relative path resolves
            // against the current directory.
            using (var request = UnityWebRequestMultimedia.GetAudioClip(new Uri(Path.GetFullPath(filePath)).AbsoluteUri, audioType))
            {
                var operation = request.SendWebRequest();
                while (!operation.isDone)
                {
                    await Task.Yield();
                }

                if (request.result != UnityWebRequest.Result.Success)
                {
                    onFailed?.Invoke(new IOException($"Failed to load audio clip {filePath}: {request.error}"));
                    return;
                }

                // The clip is named after the file without its extension, so "music/theme.ogg"
                // gives "theme".
                var clip = DownloadHandlerAudioClip.GetContent(request);
                clip.name = Path.GetFileNameWithoutExtension(filePath);
                onLoaded?.Invoke(clip);
            }
        }
    }
}
