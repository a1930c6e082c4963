using System;
using Elrenex._App.Shared.Datas.Notification;

namespace Elrenex.Features.Client.Notifications
{
    /// <summary>
    /// The master server's answer to a join request: the session to start, or why none was found.
    /// </summary>
    [Serializable]
    public class MatchFoundData : BaseNotificationData
    {
        public bool success;
        public string session;
        public string worldId;
        public string errorCode;
        public string errorMessage;
    }
}
