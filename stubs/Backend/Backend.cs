// Stand-in for the Elrenex backend servers (GraphQL services, REST API, file host, websocket): a loopback HTTP server answering from data a run gives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BackendStandIn
{
    /// <summary>
    /// One request as the backend got it. Method is "WS" for a websocket connect.
    /// </summary>
    public class RecordedRequest
    {
        public string Method;
        public string Path;
        public Dictionary<string, string> Headers;
        public string Body;
        public string OperationName;
        public JObject Variables;
    }

    /// <summary>
    /// GraphQL: a POST whose JSON body has "query" is answered by its operation name (from
    /// "operationName" or the document) with the reply body given for it; a request missing a
    /// variable the document declares non-null ($x: T!) gets a 400 error reply, as a real server
    /// gives. REST: "METHOD /path" gets its given JSON. GET /files/... serves FilesFolder. A
    /// websocket connect on any path is accepted; PushAsync sends to every open socket.
    /// </summary>
    public sealed class Backend : IDisposable
    {
        private static readonly Regex OperationHeader = new Regex(@"\b(query|mutation|subscription)\s+(\w+)\s*(?:\(([^)]*)\))?");
        private static readonly Regex VariableDeclaration = new Regex(@"\$(\w+)\s*:\s*([\w\[\]!\s]+?)\s*(=|,|$)");

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, (int Status, string Body)> _graphQL = new Dictionary<string, (int, string)>();
        private readonly Dictionary<string, (int Status, string Body)> _rest = new Dictionary<string, (int, string)>();
        private readonly List<RecordedRequest> _requests = new List<RecordedRequest>();
        private readonly List<WebSocket> _sockets = new List<WebSocket>();

        public int Port { get; }
        public string BaseUrl => $"http://127.0.0.1:{Port}";
        public string FilesFolder { get; set; }

        /// <summary>Raised on the server's thread for each request it records.</summary>
        public event Action<RecordedRequest> Received;

        public List<RecordedRequest> Requests { get { lock (_requests) return _requests.ToList(); } }
        public int OpenSockets { get { lock (_sockets) return _sockets.Count(s => s.State == WebSocketState.Open); } }

        private Backend(int port)
        {
            Port = port;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            _ = AcceptLoop();
        }

        /// <summary>Starts listening on 127.0.0.1; port 0 takes a free one.</summary>
        public static Backend Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            return new Backend(port);
        }

        /// <summary>The whole reply body for an operation, e.g. {"data":{...}} or {"errors":[...]}.</summary>
        public void Answer(string operationName, string replyJson, int status = 200)
        {
            lock (_graphQL) _graphQL[operationName] = (status, replyJson);
        }

        public void AnswerData(string operationName, object data)
        {
            Answer(operationName, JsonConvert.SerializeObject(new { data }));
        }

        public void Rest(string method, string path, string replyJson, int status = 200)
        {
            lock (_rest) _rest[method.ToUpperInvariant() + " " + path] = (status, replyJson);
        }

        /// <summary>
        /// Reads {"graphql": {operation: reply}, "rest": {"GET /path": reply}, "files": folder}.
        /// </summary>
        public void Load(string dataFile)
        {
            var data = JObject.Parse(File.ReadAllText(dataFile));
            foreach (var op in (data["graphql"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                Answer(op.Name, op.Value.ToString(Formatting.None));
            foreach (var route in (data["rest"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                var parts = route.Name.Split(' ', 2);
                Rest(parts[0], parts[1], route.Value.ToString(Formatting.None));
            }
            if (data["files"] != null)
                FilesFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), (string)data["files"]);
        }

        public async Task PushAsync(string message)
        {
            List<WebSocket> open;
            lock (_sockets) open = _sockets.Where(s => s.State == WebSocketState.Open).ToList();
            foreach (var socket in open)
                await socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        public void Dispose()
        {
            lock (_sockets)
            {
                foreach (var socket in _sockets)
                    socket.Abort();
            }
            _listener.Close();
        }

        private async Task AcceptLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private async Task Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var record = new RecordedRequest
            {
                Method = request.IsWebSocketRequest ? "WS" : request.HttpMethod,
                Path = request.Url.AbsolutePath,
                Headers = request.Headers.AllKeys.ToDictionary(k => k, k => request.Headers[k], StringComparer.OrdinalIgnoreCase),
            };
            try
            {
                if (request.IsWebSocketRequest)
                {
                    Record(record);
                    await RunSocket(context);
                    return;
                }

                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    record.Body = await reader.ReadToEndAsync();

                JObject graphQL = null;
                if (request.HttpMethod == "POST")
                {
                    try { graphQL = JObject.Parse(record.Body); } catch (JsonException) { }
                }

                if (graphQL?["query"] != null)
                {
                    var (status, body) = AnswerGraphQL(graphQL, record);
                    Record(record);
                    await Reply(context.Response, status, "application/json", Encoding.UTF8.GetBytes(body));
                }
                else if (request.HttpMethod == "GET" && record.Path.StartsWith("/files/") && FilesFolder != null)
                {
                    Record(record);
                    var file = Path.Combine(FilesFolder, Uri.UnescapeDataString(record.Path.Substring("/files/".Length)));
                    if (File.Exists(file))
                        await Reply(context.Response, 200, "application/octet-stream", File.ReadAllBytes(file));
                    else
                        await Reply(context.Response, 404, "text/plain", Encoding.UTF8.GetBytes("no such file"));
                }
                else
                {
                    Record(record);
                    (int Status, string Body) route;
                    bool found;
                    lock (_rest) found = _rest.TryGetValue(request.HttpMethod + " " + record.Path, out route);
                    if (!found)
                        route = (404, JsonConvert.SerializeObject(new { error = $"no answer for {request.HttpMethod} {record.Path}" }));
                    await Reply(context.Response, route.Status, "application/json", Encoding.UTF8.GetBytes(route.Body));
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"[Backend stand-in] {record.Method} {record.Path} failed: {ex.Message}");
                try { context.Response.Abort(); } catch (Exception) { }
            }
        }

        private (int, string) AnswerGraphQL(JObject body, RecordedRequest record)
        {
            var document = (string)body["query"];
            var operationName = (string)body["operationName"];
            var variables = body["variables"] as JObject;
            var headers = OperationHeader.Matches(document).Cast<Match>().ToList();
            // With no operationName the first named operation is used, whereas the GraphQL spec
            // has a server reject a request that names no operation when its document holds more
            // than one.
            var header = headers.FirstOrDefault(m => operationName == null || m.Groups[2].Value == operationName);
            record.OperationName = operationName ?? header?.Groups[2].Value;
            record.Variables = variables;

            if (header != null && header.Groups[3].Success)
            {
                // Only a missing or null non-null variable without a default is caught; given
                // values are not checked against their declared types, as a GraphQL server
                // following the spec does when it coerces variables.
                foreach (Match declaration in VariableDeclaration.Matches(header.Groups[3].Value))
                {
                    var name = declaration.Groups[1].Value;
                    var type = declaration.Groups[2].Value.Trim();
                    bool hasDefault = declaration.Groups[3].Value == "=";
                    var given = variables?[name];
                    if (type.EndsWith("!") && !hasDefault && (given == null || given.Type == JTokenType.Null))
                        return (400, Errors($"Variable \"${name}\" of required type \"{type}\" was not provided.", "BAD_USER_INPUT"));
                }
            }

            lock (_graphQL)
            {
                if (record.OperationName != null && _graphQL.TryGetValue(record.OperationName, out var answer))
                    return answer;
            }
            return (200, Errors($"The backend stand-in has no answer for operation \"{record.OperationName}\".", "NOT_CONFIGURED"));
        }

        private static string Errors(string message, string code)
        {
            return JsonConvert.SerializeObject(new { errors = new[] { new { message, extensions = new { code } } }, data = (object)null });
        }

        private void Record(RecordedRequest record)
        {
            lock (_requests) _requests.Add(record);
            Received?.Invoke(record);
        }

        private static async Task Reply(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            await response.OutputStream.WriteAsync(body, 0, body.Length);
            response.Close();
        }

        private async Task RunSocket(HttpListenerContext context)
        {
            var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            lock (_sockets) _sockets.Add(socket);
            var buffer = new byte[8192];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                        break;
                    }
                }
            }
            catch (WebSocketException)
            {
            }
            finally
            {
                lock (_sockets) _sockets.Remove(socket);
            }
        }
    }
}
