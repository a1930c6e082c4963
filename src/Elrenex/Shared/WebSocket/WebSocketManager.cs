/*
 * Keeps one notification socket open at a time. ConnectAsync closes any earlier socket, connects,
 * and starts a receive loop bound to that socket and its own cancellation. The loop reassembles
 * fragmented text and posts each full message to the captured context. CloseConnection cancels
 * that loop and closes the socket, so a loop left from an earlier connection stops on its own
 * token.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Elrenex.Core.ElrenexApiSdk;
using Elrenex.Core.Log;

namespace Elrenex.Shared.WebSocket
{
    /// <summary>
    /// The client's notification socket: connects to its URL with the user's token and
    /// hands each text message to OnMessageReceived on the thread that connected (the main thread).
    /// </summary>
    public class WebSocketManager
    {
        private readonly string _url;
        private readonly ElrenexApi _elrenexApi;
        private ClientWebSocket _socket;
        private CancellationTokenSource _cancellation;

        public event Action<string> OnMessageReceived;

        public bool IsConnected => _socket != null && _socket.State == WebSocketState.Open;

        public WebSocketManager(string url, ElrenexApi elrenexApi)
        {
            _url = url;
            _elrenexApi = elrenexApi;
        }

        public async Task ConnectAsync()
        {
            CloseConnection();
            var socket = new ClientWebSocket();
            if (!string.IsNullOrEmpty(_elrenexApi.AccessToken))
                socket.Options.SetRequestHeader("Authorization", "Bearer " + _elrenexApi.AccessToken);
            var cancellation = new CancellationTokenSource();
            // The fields are set before the await, so a CloseConnection during the handshake
            // already cancels the connect.
            _socket = socket;
            _cancellation = cancellation;
            await socket.ConnectAsync(new Uri(_url), cancellation.Token);
            // This is read after the await, which resumes on the caller's context. When there is
            // none, messages are delivered on the receiving thread.
            var context = SynchronizationContext.Current;
            _ = ReceiveLoop(socket, context, cancellation.Token);
        }

        /// <summary>
        /// Closes the socket (the close handshake goes on in the background) and stops receiving.
        /// </summary>
        public void CloseConnection()
        {
            var socket = _socket;
            _socket = null;
            _cancellation?.Cancel();
            _cancellation = null;
            if (socket == null)
                return;
            // An open socket is sent a close frame and disposed once that send ends, without
            // waiting for the server's reply; a socket in any other state is disposed at once.
            if (socket.State == WebSocketState.Open)
                _ = socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "logout", CancellationToken.None)
                    .ContinueWith(t => socket.Dispose());
            else
                socket.Dispose();
        }

        private async Task ReceiveLoop(ClientWebSocket socket, SynchronizationContext context, CancellationToken cancellation)
        {
            var buffer = new byte[8192];
            var message = new MemoryStream();
            try
            {
                while (!cancellation.IsCancellationRequested)
                {
                    var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancellation);
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    // Frames collect in the stream until EndOfMessage. A 20000-byte message, read
                    // through the 8192-byte buffer in several pieces, is therefore decoded once in
                    // full, and multi-byte characters split between reads stay intact.
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                        continue;
                    var text = Encoding.UTF8.GetString(message.ToArray());
                    message.SetLength(0);
                    if (context != null)
                        context.Post(_ => Deliver(text), null);
                    else
                        Deliver(text);
                }
            }
            catch (Exception e) when (e is OperationCanceledException || e is WebSocketException || e is ObjectDisposedException)
            {
                // A cancel from CloseConnection ends the loop silently; a failure while the
                // connection is still wanted is logged as a lost connection.
                if (!cancellation.IsCancellationRequested)
                    LogHelper.LogWarning("[WebSocket] Connection lost: " + e.Message);
            }
        }

        private void Deliver(string text)
        {
            // A throwing handler is logged here. In the path without a context, this keeps the
            // exception from escaping into the receive loop, whose filter would not catch it.
            try
            {
                OnMessageReceived?.Invoke(text);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
        }
    }
}
