/*
 * Subscribes to the socket's messages when constructed and reads each message's event name.
 * Handlers then get a typed match-found notification rather than raw text.
 */
using System;
using Elrenex._App.Shared.Datas.Notification;
using Elrenex.Core.Log;
using Elrenex.Features.Client.Notifications;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elrenex.Shared.WebSocket.Notifications
{
    /// <summary>
    /// Turns the websocket's messages ({"event": name, "data": {...}, "status": ...}) into typed
    /// notifications: "match_found" raises OnNewMatchMakingNotificationReceived.
    /// </summary>
    public class NotificationScheduler
    {
        public const string MatchFoundEvent = "match_found";

        public event Action<NotificationSocketData<MatchFoundData>> OnNewMatchMakingNotificationReceived;

        public NotificationScheduler(WebSocketManager webSocketManager)
        {
            webSocketManager.OnMessageReceived += Dispatch;
        }

        private void Dispatch(string message)
        {
            JObject json;
            // A message that does not parse is logged as a warning and dropped, rather than thrown
            // back to the socket's delivery code.
            try
            {
                json = JObject.Parse(message);
            }
            catch (JsonException e)
            {
                LogHelper.LogWarning("[Notification] Ignored a message that is not JSON: " + e.Message);
                return;
            }

            var eventName = (string)json["event"];
            // A missing event key reads as null and, like any event name other than match_found,
            // is ignored without a log.
            if (eventName == MatchFoundEvent)
                OnNewMatchMakingNotificationReceived?.Invoke(json.ToObject<NotificationSocketData<MatchFoundData>>());
        }
    }
}
