/*
 * Holds the state for one notification tab: the category it shows, the scroller and cell prefab
 * that display it, the full loaded list, a derived unread list and paging fields. GetTypeString
 * maps the category to that tab's type string, and TurnOn and TurnOff show or hide its scroller.
 * GetListUnread rebuilds the unread list from the full list before returning it, so each call
 * matches the current isRead flags.
 */
using System.Collections.Generic;
using Elrenex._App.Shared.Datas.Notification;
using UnityEngine;
using EnhancedUI.EnhancedScroller;

namespace RENLELOR.Features.MainMenu.Notifications
{
    [System.Serializable]
    public class EnhancedScrollerCollection {

        public NotificationMenuItem.NotificationType notificationType = NotificationMenuItem.NotificationType.ALL_TYPES; 
        [SerializeField]
        private Sprite imageError;
        [SerializeField]
        private int pageCount = 20;
        private bool _loadingNew;
        public EnhancedScroller scrollerList;
        public EnhancedScrollerCellView cellViewPrefab;
        public List<NotificationData> listAllNotificationDatas;
        public List<NotificationData> listUnread;
        public bool hasMoreData = false;

        public int PageCount => pageCount;
        public bool LoadingNew
        {
            get => _loadingNew;
            set => _loadingNew = value;
        }
        public string GetTypeString()
        {
            // ALL_TYPES maps to an empty string, and NONE or any value outside the listed cases
            // maps to "none"; for example, SOCIAL gives "social".
            return notificationType switch
            {
                NotificationMenuItem.NotificationType.ALL_TYPES => "",
                NotificationMenuItem.NotificationType.WORLD => "world",
                NotificationMenuItem.NotificationType.AVATAR => "avatar",
                NotificationMenuItem.NotificationType.SOCIAL => "social",
                NotificationMenuItem.NotificationType.EVENT => "event",
                NotificationMenuItem.NotificationType.SYSTEM => "system",
                _ => "none"
            };
        }
        public void TurnOn()
        {
            scrollerList.gameObject.SetActive(true);
        }
        public void TurnOff()
        {
            scrollerList.gameObject.SetActive(false);
        }
        public List<NotificationData> GetListUnread()
        {
            ReLoadListUnRead();

            return listUnread;
        }

        public void ReLoadListUnRead()
        {
            // The unread list is cleared in place rather than replaced, so a caller holding the
            // same list reference sees the rebuilt contents; it stays empty when the full list is
            // empty.
            listUnread.Clear();

            if (listAllNotificationDatas.Count == 0)
            {
                return;
            }

            foreach (var data in listAllNotificationDatas)
            {
                if (!data.isRead)
                {
                    listUnread.Add(data);
                }
            }
        }
    }
}
