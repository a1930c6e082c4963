using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Elrenex._App.Shared.Datas.Notification
{
    [Serializable]
    public class BaseNotificationData
    {
        /// <summary>
        /// Raw socket payload fields keep snake_case names so they bind without attributes.
        /// </summary>
        public string notification_id;
        public string created_at;
        public string invitation_id;
        public string message;
        public string receiver_id;
        public string region;
        public string sender_id;
        public string action_status;
        public string type;
        
        /// <summary>
        /// Client-side read state; no JSON key is named for it, so it is false unless the payload
        /// carries isMarkAsRead.
        /// </summary>
        public bool isMarkAsRead;
    }
    
    [Serializable]
    public class NotificationSocketData<T> where T : BaseNotificationData
    {
        public string @event;
        public T data;
        public string status;
    }
    
    [Serializable]
    public class SocketData<T>
    {
        public string action_status;
        public T data;
        public string @event;
        public bool is_actionable;
    }

    [Serializable]
    public class NotificationData
    {
        [JsonProperty("notification_id")]
        public string notificationId;

        [JsonProperty("service_type")]
        public string serviceType;
        
        [JsonProperty("is_actionable")]
        public bool isActionable;

        [JsonProperty("action_type")]
        public string actionType;

        [JsonProperty("action_status")]
        public string actionStatus;

        /// <summary>
        /// Metadata is kept as a raw string; any structure inside it must be parsed separately.
        /// </summary>
        [JsonProperty("metadata")]
        public string metadata;

        [JsonProperty("is_read")]
        public bool isRead;

        [JsonProperty("entity_type")]
        public string entityType;

        [JsonProperty("entity_id")]
        public string entityId;

        [JsonProperty("template_key")]
        public string templateKey;

        [JsonProperty("template_args")]
        public TemplateArgs templateArgs;

        [JsonProperty("thumbnail_url")]
        public string thumbnailURL;
        
        [JsonProperty("nick_name")]
        public string nickName;
        
        [JsonProperty("message")]
        public string message;

        [JsonProperty("receiver_id")]
        public string receiverId;

        [JsonProperty("sender_id")]
        public string senderId;

        [JsonProperty("invitation_id")]
        public string invitationId;
        
        [JsonProperty("created_at")]
        public string createdAt;
    }

    [Serializable]
    public class TemplateArgs
    {
        [JsonProperty("nick_name")]
        public string nickName;

        [JsonProperty("thumbnail")]
        public string thumbnail;

        [JsonProperty("user_id")]
        public string userID;
    }

    [Serializable]
    public class NotificationListData 
    {
        /// <summary>
        /// Initialized so the methods below work on an empty list; a payload with "items": null
        /// still replaces it with null.
        /// </summary>
        [JsonProperty("items")]
        public List<NotificationData> Items = new List<NotificationData>();
        
        [JsonProperty("next_cursor")]
        public string NextCursor;
        
        [JsonProperty("has_more")]
        public bool HasMore;
        
        [JsonProperty("total")]
        public int Total;


        /// <summary>
        /// Upsert by id: replaces every match in place, so duplicates all get the new object; a new
        /// id is inserted at index 0 so the newest appears first.
        /// </summary>
        public void UpdateNotificationData(NotificationData notificationData)
        {
            bool replaced = false;
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].notificationId == notificationData.notificationId)
                {
                    Items[i] = notificationData;
                    replaced = true;
                }
            }

            if (!replaced)
            {
                Items.Insert(0, notificationData);   
            }
        }

        /// <summary>
        /// Removes only the first match; later duplicates with the same id remain.
        /// </summary>
        public void RemoveNotificationData(string notificationId)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].notificationId == notificationId)
                {
                    Items.RemoveAt(i);
                    return;
                }
            }
        }
        public void ReadAllNotifications()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].isRead = true;
            }
        }
        /// <summary>
        /// Touches only the first match; passing false marks it unread again.
        /// </summary>
        public void ReadNotification(string notificationId,bool isRead = true)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].notificationId == notificationId)
                {
                    Items[i].isRead = isRead;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns a new list holding the same item references, so changing an item changes Items
        /// too.
        /// </summary>
        public List<NotificationData> GetUnReadNotifications()
        {
            List<NotificationData> unReadNotifications = new List<NotificationData>();
            foreach (var item in Items)
            {
                if (item.isRead == false)
                {
                    unReadNotifications.Add(item);
                }
            }

            return unReadNotifications;
        }
    }
    
    [Serializable]
    public class NotificationIds
    {
        public List<string> notification_ids;
    }
}
