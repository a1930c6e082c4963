/*
 * Drives the notifications panel. It acts as the EnhancedScroller delegate by passing cell count,
 * size and view requests to the list manager along with the current show-all or unread-only
 * filter. Start wires the list manager to the action handler and to this panel before registering
 * UI events. OnEnable reloads the active scroller each time the panel appears, and OnDestroy
 * unregisters events and clears the list manager.
 */
using System;
using Elrenex.Core.Ioc;
using TORREBEX.UI.Management;
using RENLELOR.Features.MainMenu.Notification;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using VContainer;

namespace RENLELOR.Features.MainMenu.Notifications
{
    [Injectable(Scope.CLIENT_ROOT)]

    public class NotificationPanelController : MonoBehaviour, IEnhancedScrollerDelegate
    {
        [Header("UI Elements")]
        [SerializeField]
        private Button btnBackToHome;
        [SerializeField]
        private Button btnMaskAllAsRead;
        [SerializeField]
        private Toggle toggleShowAll;
        [SerializeField]
        private Toggle toggleUnread;
        
        [Inject]
        private ScreenManager _screenManager;
        private LeftWindow _leftWindow;
        
        [SerializeField]
        private NotificationListManager listManager;
        [SerializeField]
        private NotificationActionHandler actionHandler;
        [SerializeField]
        private PopupHelper popupHelper;
        
        /// <summary>
        /// True shows every notification and false only unread ones; both toggles write it, and it
        /// is passed to the list manager on each cell count and cell view request.
        /// </summary>
        private bool _isAllNotificationDisplay = true;

        private void Start()
        {
            listManager.Initialize(actionHandler);
            listManager.AttachPanel(this);
            listManager.RegisterMenuListeners();
            RegisterUIEvent();
        }
        private void OnEnable()
        {
            // The main menu window and the back-button listener are set up only on the first
            // enable, so re-enabling the panel does not add the click handler again.
            if (_leftWindow == null)
            {
                _leftWindow = _screenManager.GetScreen<MainMenuScreen>().LeftWindow;
                btnBackToHome?.onClick.AddListener(() => {
                    _leftWindow.ResetAllToHomeScreen();
                });
            }

            listManager.ReloadActiveScroller();
        }
        private void OnDestroy()
        {
            UnregisterUIEvent();
            
            listManager.UnregisterMenuListeners();
            listManager.ClearScroller();
            listManager.Cleanup();
        }
        private void RegisterUIEvent()
        {
            // Setting isOn before adding the listener means this initial value does not call
            // OnShowAllToggleChangeValue.
            toggleShowAll.isOn = true;
            toggleShowAll.onValueChanged.AddListener(OnShowAllToggleChangeValue);
            toggleUnread.onValueChanged.AddListener(OnUnReadToggleChangeValue);
            btnMaskAllAsRead.onClick.AddListener(OnClickMaskAllAsRead);
            
        }
        private void UnregisterUIEvent()
        {
            // RemoveAllListeners clears every listener on these toggles, while the button loses
            // only this class's handler.
            toggleShowAll.onValueChanged.RemoveAllListeners();
            toggleUnread.onValueChanged.RemoveAllListeners();
            btnMaskAllAsRead.onClick.RemoveListener(OnClickMaskAllAsRead);
        }
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return listManager.GetNumberOfCells(scroller, _isAllNotificationDisplay);
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return listManager.GetCellViewSize(scroller, dataIndex);
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            return listManager.GetCellView(scroller, dataIndex, cellIndex, _isAllNotificationDisplay);
        }
        private void OnUnReadToggleChangeValue(bool isOn)
        {
            // Turning unread on selects unread-only and turning it off selects show-all; the
            // show-all handler uses the opposite sense, so whichever toggle changed last decides
            // the filter.
            _isAllNotificationDisplay = !isOn;
            
            listManager.ReloadActiveScroller();
        }
        
        private void OnShowAllToggleChangeValue(bool isOn)
        {
            _isAllNotificationDisplay = isOn;
            
            listManager.ReloadActiveScroller();
        }

        private async void OnClickMaskAllAsRead()
        {
            try
            {
                // The button is disabled while the bulk request runs so it cannot be pressed
                // again, and it is re-enabled after both normal completion and an exception.
                btnMaskAllAsRead.interactable = false;
                await actionHandler.MaskAllAsReadBulkAsync();

                btnMaskAllAsRead.interactable = true;
            }
            catch (Exception)
            {
                btnMaskAllAsRead.interactable = true;                
            }
        }
    }
}
