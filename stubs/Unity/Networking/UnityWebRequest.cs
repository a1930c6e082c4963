// Stand-in for Unity's UnityWebRequest: real HTTP through one shared HttpClient, file:// URLs and absolute paths read from disk.
// The transfer runs on the thread pool; its result is applied on the main thread from
// UnityHost.EngineUpdate, on a frame after the one that sent it (isDone, result, completed).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityStandIn;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        private static readonly HttpClient Http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private static readonly List<UnityWebRequest> InFlight = new List<UnityWebRequest>();

        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> _responseHeaders;
        private UnityWebRequestAsyncOperation _op;
        private Task _work;
        private CancellationTokenSource _cts;
        private int _sentFrame;
        private long _received, _expected = -1;
        private volatile bool _aborted, _uploaded;
        private long _code;
        private Result _result;
        private string _error;

        public UnityWebRequest() { }

        public UnityWebRequest(string url, string method) : this(url, method, null, null) { }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = "GET";
        /// <summary>Seconds; 0 waits forever.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public Result result { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }

        public float downloadProgress
        {
            get
            {
                if (isDone) return 1f;
                long expected = Interlocked.Read(ref _expected);
                return expected > 0 ? Math.Min(1f, (float)Interlocked.Read(ref _received) / expected) : 0f;
            }
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD");

        public static UnityWebRequest Post(string uri, string postData, string contentType) =>
            new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData)) { contentType = contentType });

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new List<string>();
            foreach (var f in formFields) form.Add(Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""));
            return Post(uri, string.Join("&", form), "application/x-www-form-urlencoded");
        }

        public string GetResponseHeader(string name) =>
            _responseHeaders != null && _responseHeaders.TryGetValue(name, out var v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its state cannot be changed");
            _op = new UnityWebRequestAsyncOperation { webRequest = this };
            _cts = new CancellationTokenSource();
            if (timeout > 0) _cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            _sentFrame = Time.frameCount;
            var headers = new Dictionary<string, string>(_headers, StringComparer.OrdinalIgnoreCase);
            _work = Task.Run(() => Run(headers, _cts.Token));
            InFlight.Add(this);
            UnityHost.EngineUpdate -= Tick;
            UnityHost.EngineUpdate += Tick;
            return _op;
        }

        /// <summary>Halts a request in flight; it completes as a ConnectionError "Request aborted".</summary>
        public void Abort()
        {
            if (_op == null || isDone || _aborted) return;
            _aborted = true;
            _cts.Cancel();
        }

        public void Dispose()
        {
            Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }

        /// <summary>Worker thread: the transfer. Sets _code, _result, _error, _responseHeaders.</summary>
        private async Task Run(Dictionary<string, string> headers, CancellationToken ct)
        {
            var handler = downloadHandler;
            bool responded = false;
            try
            {
                string path = LocalPath(url);
                if (path != null)
                {
                    if (!File.Exists(path))
                    {
                        Fail(Result.ConnectionError, "Cannot connect to destination host");
                        return;
                    }
                    responded = true;
                    _code = 200;
                    _responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    using var file = File.OpenRead(path);
                    Interlocked.Exchange(ref _expected, file.Length);
                    if (method != "HEAD") await Copy(file, handler, ct);
                }
                else
                {
                    using var msg = new HttpRequestMessage(new HttpMethod(method), url);
                    var body = uploadHandler?.data;
                    if (body != null)
                    {
                        msg.Content = new ByteArrayContent(body);
                        msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                    }
                    foreach (var h in headers)
                        if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                        {
                            msg.Content.Headers.Remove(h.Key);
                            msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    // HttpClient's default handler follows redirects up to its own limit of 50,
                    // and this stub has no redirectLimit, unlike Unity, where redirectLimit
                    // defaults to 32.
                    using var resp = await Http.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, ct);
                    responded = _uploaded = true;
                    _code = (long)resp.StatusCode;
                    var rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in resp.Headers) rh[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in resp.Content.Headers) rh[h.Key] = string.Join(", ", h.Value);
                    _responseHeaders = rh;
                    Interlocked.Exchange(ref _expected, resp.Content.Headers.ContentLength ?? -1);
                    using var stream = await resp.Content.ReadAsStreamAsync(ct);
                    await Copy(stream, handler, ct);
                    if (_code >= 400)
                    {
                        handler?.End(false);
                        Fail(Result.ProtocolError, $"HTTP/1.1 {_code} {resp.ReasonPhrase}");
                        return;
                    }
                }
                handler?.End(false);
                _result = Result.Success;
            }
            catch (Exception e)
            {
                if (responded || _aborted) try { handler?.End(true); } catch (Exception) { }
                if (_aborted) Fail(Result.ConnectionError, "Request aborted");
                else if (ct.IsCancellationRequested) Fail(Result.ConnectionError, "Request timeout");
                else if (e is HttpRequestException h && h.HttpRequestError == HttpRequestError.NameResolutionError)
                    Fail(Result.ConnectionError, "Cannot resolve destination host");
                else if (e is HttpRequestException) Fail(Result.ConnectionError, "Cannot connect to destination host");
                else Fail(Result.ConnectionError, e.Message);
            }
        }

        private void Fail(Result r, string error)
        {
            _result = r;
            _error = error;
        }

        private async Task Copy(Stream from, DownloadHandler to, CancellationToken ct)
        {
            var buf = new byte[81920];
            int n;
            while ((n = await from.ReadAsync(buf, 0, buf.Length, ct)) > 0)
            {
                to?.ReceiveData(buf, n);
                Interlocked.Add(ref _received, n);
            }
        }

        /// <summary>The disk path of a file:// URL (any number of slashes) or an absolute path; null
        /// for other URLs.</summary>
        private static string LocalPath(string url)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                var p = Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
                return p.Length > 1 && p[1] == ':' ? p : "/" + p;
            }
            return !url.Contains("://") && Path.IsPathRooted(url) ? url : null;
        }

        /// <summary>Main thread, each frame: completes the requests whose transfer ended, from the
        /// frame after the one they were sent in.</summary>
        private static void Tick()
        {
            foreach (var r in InFlight.ToArray())
                if (r._work.IsCompleted && Time.frameCount > r._sentFrame)
                {
                    InFlight.Remove(r);
                    r.Complete();
                }
                else r._op.progress = r.downloadProgress;
        }

        private void Complete()
        {
            responseCode = _code;
            result = _result;
            error = _error;
            var processingError = downloadHandler?.Complete(this);
            if (processingError != null && result == Result.Success)
            {
                result = Result.DataProcessingError;
                error = processingError;
            }
            isDone = true;
            _op.Finish();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, "GET", new DownloadHandlerAudioClip(uri, audioType), null);
    }
}
