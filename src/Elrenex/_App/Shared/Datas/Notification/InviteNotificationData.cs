using System;
using Elrenex.Shared.Utils;

namespace Elrenex._App.Shared.Datas.Notification
{
    /// <summary>
    /// A world invitation; for "world.invite.join" the entity id is a session, kept in session for
    /// the join.
    /// </summary>
    [Serializable]
    public class WorldInviteData : NotificationData
    {
        public string session;

        public static string ExtractWorldIDFromSession(string session)
        {
            return GlobalHelper.GetWorldId(session);
        }
    }

    [Serializable]
    public class FriendInviteInfo : NotificationData
    {
    }

    [Serializable]
    public class AvatarInviteData : NotificationData
    {
    }
}
