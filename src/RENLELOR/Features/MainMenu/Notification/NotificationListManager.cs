/*
 * Keeps one scroller collection per notification category and shows one at a time through
 * ShowOnly, which records it in _active. Initialize shows the first collection and starts the
 * first page load. LoadData copies each category's list and more-data flag from the data manager
 * and redraws the shown collection. Menu toggles switch the shown collection. The cell callbacks
 * find their collection by matching the scroller, so they work for any category. AttachPanel and
 * Cleanup set and clear the panel as every scroller's delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elrenex.Core.Ioc;
using Elrenex.Features.Client.Notifications;
using EnhancedUI.EnhancedScroller;
using RENLELOR.Features.MainMenu.Notifications;
using UnityEngine;
using VContainer;

namespace RENLELOR.Features.MainMenu.Notification
{
    /// <summary>
    /// The notification lists of the panel: one scroller collection per category, shown one at a
    /// time as the category menu items switch, filled from NotificationDataManager.
    /// </summary>
    [Injectable(Scope.CLIENT_ROOT)]
    public class NotificationListManager : MonoBehaviour
    {
        [SerializeField]
        private List<EnhancedScrollerCollection> scrollerCollections = new List<EnhancedScrollerCollection>();
        [SerializeField]
        private List<NotificationMenuItem> menuItems = new List<NotificationMenuItem>();

        [Inject]
        private NotificationDataManager _notificationDataManager;
        /// <summary>
        /// Null until ShowOnly runs. Active then falls back to scrollerCollections[0], which throws
        /// on an empty list.
        /// </summary>
        private EnhancedScrollerCollection _active;

        /// <summary>The first collection until a menu item picks another.</summary>
        private EnhancedScrollerCollection Active => _active ?? (_active = scrollerCollections[0]);

        /// <summary>Shows the first category and asks the service for the first page.</summary>
        public void Initialize(NotificationActionHandler actionHandler)
        {
            ShowOnly(Active);
            // The task is discarded; its exceptions are caught and logged inside.
            _ = LoadFirstPageAsync(Active);
        }

        private async Task LoadFirstPageAsync(EnhancedScrollerCollection collection)
        {
            // Marks the collection as loading for the length of the request. The finally clause
            // clears the flag even when the request fails.
            collection.LoadingNew = true;
            try
            {
                // Nothing is copied back here. LoadData is what reads the manager's lists into the
                // collections.
                await _notificationDataManager.LoadNotificationsAsync(collection.PageCount);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                collection.LoadingNew = false;
            }
        }

        public void AttachPanel(NotificationPanelController panel)
        {
            scrollerCollections.ForEach(collection => collection.scrollerList.Delegate = panel);
        }

        public void RegisterMenuListeners()
        {
            menuItems.ForEach(item => item.RegisterListener(OnMenuItemChanged));
        }

        public void UnregisterMenuListeners()
        {
            menuItems.ForEach(item => item.UnRegisterListener(OnMenuItemChanged));
        }

        /// <summary>
        /// Toggles report turning off as well as on. Only the item turned on switches the list, and
        /// types without a collection are ignored.
        /// </summary>
        private void OnMenuItemChanged(bool isOn, NotificationMenuItem.NotificationType type)
        {
            var collection = scrollerCollections.Find(c => c.notificationType == type);
            if (!isOn || collection == null)
            {
                return;
            }
            ShowOnly(collection);
            ReloadActiveScroller();
        }

        private void ShowOnly(EnhancedScrollerCollection shown)
        {
            _active = shown;
            // Compared by reference, so every other collection is turned off.
            scrollerCollections.ForEach(collection => { if (collection == shown) collection.TurnOn(); else collection.TurnOff(); });
        }

        /// <summary>Takes every category's list as the data manager holds it now.</summary>
        public void LoadData()
        {
            foreach (var collection in scrollerCollections)
            {
                var list = _notificationDataManager.GetNotifications(collection.GetTypeString());
                collection.listAllNotificationDatas = list.Items;
                collection.hasMoreData = list.HasMore;
            }
            // Only the shown scroller is redrawn. Others are reloaded when a menu item next
            // selects them.
            ReloadActiveScroller();
        }

        public void ReloadActiveScroller()
        {
            // The unread list is refreshed first, because GetNumberOfCells counts it when showAll
            // is false.
            Active.ReLoadListUnRead();
            Active.scrollerList.ReloadData();
        }

        public void ClearScroller()
        {
            scrollerCollections.ForEach(collection => collection.scrollerList.ClearAll());
        }

        public void Cleanup()
        {
            // Undoes AttachPanel, leaving no scroller pointing at the panel.
            scrollerCollections.ForEach(collection => collection.scrollerList.Delegate = null);
        }

        public List<string> GetListIDUnreadActive()
        {
            // Ids of the unread notifications in the shown category only.
            return Active.GetListUnread().Select(data => data.notificationId).ToList();
        }

        public int GetNumberOfCells(EnhancedScroller scroller, bool showAll)
        {
            var collection = CollectionOf(scroller);
            // With 12 notifications of which 3 are unread, this gives 12 when showAll is set and 3
            // otherwise.
            return showAll ? collection.listAllNotificationDatas.Count : collection.GetListUnread().Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every cell in a category has the prefab's height, or 0 when the prefab's transform
            // is not a RectTransform.
            return CollectionOf(scroller).cellViewPrefab.transform is RectTransform rect ? rect.sizeDelta.y : 0f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex, bool showAll)
        {
            // EnhancedScroller reuses a recycled view of this prefab or creates a new one.
            return scroller.GetCellView(CollectionOf(scroller).cellViewPrefab);
        }

        private EnhancedScrollerCollection CollectionOf(EnhancedScroller scroller)
        {
            // Matched by reference; null for a scroller that belongs to no collection.
            return scrollerCollections.Find(collection => collection.scrollerList == scroller);
        }
    }
}
