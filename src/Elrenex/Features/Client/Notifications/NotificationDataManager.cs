/*
 * Keeps a local cache of the user's notifications, keyed by category and filled from the
 * notifications path of the configured REST API. LoadNotificationsAsync replaces the whole cache
 * with a fresh fetch. The other calls edit the cached NotificationListData objects, and the async
 * ones do so only after the service reports success. The same item objects appear both under ""
 * and under their service key. Every request goes through one SendAsync helper, which adds a
 * bearer token when one exists and returns null for any non-success status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Elrenex._App.Shared.Datas.Notification;
using Elrenex.Core.ElrenexApiSdk;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elrenex.Features.Client.Notifications
{
    /// <summary>
    /// The user's notifications by category ("" holds all of them), as the notification REST service
    /// gives them. Each item is read as the invite type of its service. The async calls return false
    /// when the service refuses; local changes raise OnNotificationDataChanged.
    /// </summary>
    public class NotificationDataManager
    {
        /// <summary>
        /// One static client serves every instance and every call.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// Values of an item's service_type mapped to the type it is read as. Any other value, or a
        /// missing one, is read as plain NotificationData.
        /// </summary>
        private static readonly Dictionary<string, Type> TypeByService = new Dictionary<string, Type>
        {
            ["world"] = typeof(WorldInviteData),
            ["social"] = typeof(FriendInviteInfo),
            ["avatar"] = typeof(AvatarInviteData),
        };

        private readonly string _baseUrl;
        private readonly ElrenexApi _elrenexApi;
        /// <summary>
        /// Key "" holds every item. Other keys are service types from a load, or categories passed
        /// to UpdateNotifications.
        /// </summary>
        private readonly Dictionary<string, NotificationListData> _lists = new Dictionary<string, NotificationListData>();

        public event Action OnNotificationDataChanged;

        public NotificationDataManager(ElrenexApiSettings settings, ElrenexApi elrenexApi)
        {
            _baseUrl = settings.RestApi + "/notifications";
            _elrenexApi = elrenexApi;
        }

        public NotificationListData GetNotifications(string category)
        {
            // An unknown category gets a fresh empty list that is not stored, so changes made to
            // it are lost.
            return _lists.TryGetValue(category, out var list) ? list : new NotificationListData();
        }

        /// <summary>
        /// Fetches the newest notifications and files each under "" and under its service type;
        /// the lists share the same items.
        /// </summary>
        public async Task<bool> LoadNotificationsAsync(int limit)
        {
            var reply = await SendAsync(HttpMethod.Get, "?limit=" + limit, null);
            // On an error status the cache stays as it was.
            if (reply == null)
            {
                return false;
            }

            var json = JObject.Parse(reply);
            // A missing or non-array "items" is treated as empty.
            var items = json["items"] as JArray ?? new JArray();
            // Removing the items first lets the remaining fields bind to NotificationListData. The
            // items are then read one by one with their own types.
            json.Remove("items");
            var all = json.ToObject<NotificationListData>();
            // An item with service_type "social" becomes FriendInviteInfo, and one with "" becomes
            // NotificationData. The cast assumes every mapped type derives from NotificationData.
            all.Items = items.Select(item => (NotificationData)item.ToObject(
                TypeByService.TryGetValue((string)item["service_type"] ?? "", out var type) ? type : typeof(NotificationData))).ToList();
            // Categories missing from the new reply disappear from the cache.
            _lists.Clear();
            _lists[""] = all;
            // Items with an empty serviceType appear only under "".
            foreach (var group in all.Items.Where(item => !string.IsNullOrEmpty(item.serviceType)).GroupBy(item => item.serviceType))
            {
                // Group lists carry only Items, not the other fields of the reply.
                _lists[group.Key] = new NotificationListData { Items = group.ToList() };
            }
            OnNotificationDataChanged?.Invoke();
            return true;
        }

        public NotificationData GetNotificationByID(string id)
        {
            // Searches every list; because items repeat across lists, the first match found is
            // returned. Returns null when nothing matches.
            return _lists.Values.SelectMany(list => list.Items).FirstOrDefault(item => item.notificationId == id);
        }

        public void RemoveNotificationById(string id)
        {
            // Local only: no request is sent.
            RemoveLocally(id);
            OnNotificationDataChanged?.Invoke();
        }

        /// <summary>Upserts the item in its category and in the list of all.</summary>
        public void UpdateNotifications(NotificationData notification, string category)
        {
            // Distinct makes category "" update the list of all only once.
            foreach (var key in new[] { "", category }.Distinct())
            {
                if (!_lists.TryGetValue(key, out var list))
                {
                    _lists[key] = list = new NotificationListData();
                }
                list.UpdateNotificationData(notification);
            }
            OnNotificationDataChanged?.Invoke();
        }

        public async Task<bool> RemoveNotificationsAsync(string id)
        {
            // Escaping keeps characters such as "/" in an id from changing the path.
            if (await SendAsync(HttpMethod.Delete, "/" + Uri.EscapeDataString(id), null) == null)
            {
                return false;
            }
            RemoveLocally(id);
            return true;
        }

        public async Task<bool> UpdateReadNotificationsAsync(string id)
        {
            return await UpdateReadAsync("/" + Uri.EscapeDataString(id) + "/read", null, new List<string> { id });
        }

        public async Task<bool> UpdateReadBulkNotificationsAsync(List<string> ids)
        {
            // The body field is named notification_ids.
            var body = JsonConvert.SerializeObject(new NotificationIds { notification_ids = ids });
            return await UpdateReadAsync("/read", body, ids);
        }

        private async Task<bool> UpdateReadAsync(string path, string body, List<string> ids)
        {
            if (await SendAsync(HttpMethod.Patch, path, body) == null)
            {
                return false;
            }
            foreach (var list in _lists.Values)
            {
                // Every id is applied to every list, including lists that do not contain it.
                ids.ForEach(id => list.ReadNotification(id));
            }
            return true;
        }

        private void RemoveLocally(string id)
        {
            foreach (var list in _lists.Values)
            {
                list.RemoveNotificationData(id);
            }
        }

        /// <summary>The reply body, or null when the service answers with an error status.</summary>
        private async Task<string> SendAsync(HttpMethod method, string path, string body)
        {
            using (var request = new HttpRequestMessage(method, _baseUrl + path))
            {
                if (body != null)
                {
                    request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                }
                // Without a token, the request is sent with no Authorization header.
                if (!string.IsNullOrEmpty(_elrenexApi.AccessToken))
                {
                    request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + _elrenexApi.AccessToken);
                }
                // Network failures throw here, and none of the callers catch them, so they
                // propagate out of the async methods.
                using (var reply = await Http.SendAsync(request))
                {
                    return reply.IsSuccessStatusCode ? await reply.Content.ReadAsStringAsync() : null;
                }
            }
        }
    }
}
