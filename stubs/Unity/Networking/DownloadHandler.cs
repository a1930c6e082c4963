// Stand-in for Unity's download/upload handlers: buffer, file, audio clip, raw upload.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>Receives the body on the request's worker thread (ReceiveData) and finishes on
    /// the main thread when the request completes (Complete).</summary>
    public abstract class DownloadHandler : IDisposable
    {
        protected MemoryStream Buffer = new MemoryStream();

        public bool isDone { get; internal set; }

        public byte[] data => GetData();
        public string text => GetText();

        protected virtual byte[] GetData() => Buffer?.ToArray();

        protected virtual string GetText()
        {
            var d = GetData();
            return d == null ? null : Encoding.UTF8.GetString(d);
        }

        internal virtual void ReceiveData(byte[] chunk, int count) => Buffer.Write(chunk, 0, count);

        /// <summary>Ends the body (worker thread); aborted means the request was aborted.</summary>
        internal virtual void End(bool aborted) { }

        /// <summary>Main thread, once the request completed; returns an error when the body cannot
        /// be processed.</summary>
        internal virtual string Complete(UnityWebRequest request) { isDone = true; return null; }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>Writes the body to a file as it arrives, creating its folders.</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly string _path;
        private FileStream _file;

        public bool removeFileOnAbort { get; set; }

        public DownloadHandlerFile(string path)
        {
            _path = path;
            Buffer = null;
        }

        protected override byte[] GetData() => throw new NotSupportedException("Raw data access is not supported");

        protected override string GetText() => throw new NotSupportedException("String access is not supported");

        internal override void ReceiveData(byte[] chunk, int count) => Open().Write(chunk, 0, count);

        internal override void End(bool aborted)
        {
            if (_file == null && aborted) return;
            Open().Dispose();
            if (aborted && removeFileOnAbort) File.Delete(_path);
        }

        private FileStream Open()
        {
            if (_file != null) return _file;
            var dir = Path.GetDirectoryName(Path.GetFullPath(_path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            return _file = new FileStream(_path, FileMode.Create, FileAccess.Write);
        }

        public override void Dispose() => _file?.Dispose();
    }

    /// <summary>Makes an AudioClip of the body when the request completes (see AudioClip for which
    /// formats are decoded).</summary>
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string _url;
        private readonly AudioType _type;

        public bool streamAudio { get; set; }

        public AudioClip audioClip { get; private set; }

        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            _url = url;
            _type = audioType;
        }

        public DownloadHandlerAudioClip(Uri uri, AudioType audioType) : this(uri.AbsoluteUri, audioType) { }

        internal override string Complete(UnityWebRequest request)
        {
            base.Complete(request);
            if (request.result != UnityWebRequest.Result.Success) return null;
            audioClip = AudioClip.FromBytes(GetData(), _type, "");
            return audioClip == null ? "Failed to decode audio clip: " + _url : null;
        }

        public static AudioClip GetContent(UnityWebRequest www) => ((DownloadHandlerAudioClip)www.downloadHandler).audioClip;
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
