/*
 * Builds the notification and events panels under the main menu's left window and writes their
 * private fields through UnityHost.SetField. The events panel gets one row cell with its view
 * model. The notifications panel gets a list manager and an action handler, both added to the
 * popup helper's own object, plus back and mark-as-read buttons and a two-toggle filter group. For
 * each name in Categories it adds a menu toggle carrying a NotificationMenuItem and a scroller
 * collection that shares one cell prefab. It then hands both lists to the list manager.
 */
using System;
using System.Collections.Generic;
using Elrenex._App.Shared.Datas.Notification;
using EnhancedUI.EnhancedScroller;
using RENLELOR.Features.MainMenu;
using RENLELOR.Features.MainMenu.Notification;
using RENLELOR.Features.MainMenu.Notifications;
using RENLELOR.Features.MainMenu.Panels;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using static Elrenex.Examples.ClientHost.ClientMenuScene;

namespace Elrenex.Examples.ClientHost
{
    /// <summary>
    /// The main menu's panels: the events panel (a category row holding one event item and its view
    /// model) and the notifications panel (filter toggles, category menu items, one scroller per
    /// category), with the action handler and list manager beside the popup helper.
    /// </summary>
    public static class ClientNotificationScene
    {
        /// <summary>
        /// Each name must match a NotificationMenuItem.NotificationType member, because Build
        /// parses it with Enum.Parse, which throws on a mismatch; the first entry is the one that
        /// starts switched on.
        /// </summary>
        public static readonly string[] Categories = { "ALL_TYPES", "WORLD", "AVATAR", "SOCIAL", "EVENT", "SYSTEM" };

        public static void Build(LeftWindow leftWindow, PopupHelper popupHelper)
        {
            var events = Child<EventCategoriesCellView>(leftWindow.transform, "EventsPanel");
            var row = Child<EventItemRowCellView>(events.transform, "EventItem");
            UnityHost.SetField(row, "_eventItemViewModel", row.gameObject.AddComponent<EventItemViewModel>());
            events.rowCellViews = new[] { row };

            var handler = popupHelper.gameObject.AddComponent<NotificationActionHandler>();
            var list = popupHelper.gameObject.AddComponent<NotificationListManager>();
            var panel = Child<NotificationPanelController>(leftWindow.transform, "NotificationPanel");
            UnityHost.SetField(panel, "listManager", list);
            UnityHost.SetField(panel, "actionHandler", handler);
            UnityHost.SetField(panel, "popupHelper", popupHelper);
            UnityHost.SetField(panel, "btnBackToHome", Child<Button>(panel.transform, "BackToHome"));
            UnityHost.SetField(panel, "btnMaskAllAsRead", Child<Button>(panel.transform, "MaskAllAsRead"));
            var filter = Child<ToggleGroup>(panel.transform, "Filter");
            UnityHost.SetField(panel, "toggleShowAll", GroupToggle(filter, "ShowAll", true));
            UnityHost.SetField(panel, "toggleUnread", GroupToggle(filter, "Unread", false));

            // One prefab serves every category's scroller, and its cells are 600 by 120 with the
            // cell identifier "Notification".
            var cellPrefab = UnityHost.Prefab(() =>
            {
                var cell = new GameObject("NotificationCell");
                cell.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 120f);
                cell.AddComponent<EnhancedScrollerCellView>().cellIdentifier = "Notification";
                return cell;
            }).GetComponent<EnhancedScrollerCellView>();
            var menuGroup = Child<ToggleGroup>(panel.transform, "Categories");
            var collections = new List<EnhancedScrollerCollection>();
            var items = new List<NotificationMenuItem>();
            foreach (var category in Categories)
            {
                // Only the first category, ALL_TYPES, starts on, so the menu group opens with
                // exactly one toggle selected.
                items.Add(GroupToggle(menuGroup, category, category == Categories[0]).gameObject.AddComponent<NotificationMenuItem>());
                collections.Add(new EnhancedScrollerCollection
                {
                    notificationType = Enum.Parse<NotificationMenuItem.NotificationType>(category),
                    scrollerList = Child<EnhancedScroller>(panel.transform, category + "_Scroller"),
                    cellViewPrefab = cellPrefab,
                    listAllNotificationDatas = new List<NotificationData>(),
                    listUnread = new List<NotificationData>(),
                });
            }
            // Items and collections are filled in the same loop, so index i in either list refers
            // to the same category.
            UnityHost.SetField(list, "scrollerCollections", collections);
            UnityHost.SetField(list, "menuItems", items);
        }

        /// <summary>
        /// Creates a toggle under the group and writes its group and initial on-state straight into
        /// the fields m_Group and m_IsOn rather than going through the toggle's properties.
        /// </summary>
        static Toggle GroupToggle(ToggleGroup group, string name, bool isOn)
        {
            var toggle = Child<Toggle>(group.transform, name);
            UnityHost.SetField(toggle, "m_Group", group);
            UnityHost.SetField(toggle, "m_IsOn", isOn);
            return toggle;
        }
    }
}
