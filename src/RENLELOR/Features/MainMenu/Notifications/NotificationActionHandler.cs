/*
 * Carries out the user actions behind notification entries: joining or declining world invites,
 * accepting or rejecting friend requests, selecting a shared avatar, deleting notifications, and
 * marking them read one by one or in bulk. The world and friend actions first mark their
 * notification read through the notification data manager, then call the matching service client.
 * On success they update the item or reload the list through the NotificationListManager on the
 * same GameObject, and failures are shown through the PopupHelper there or logged. Awake
 * subscribes to friend-request completion and notification-data changes, and Cleanup on destroy
 * removes both subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using Fusion;
using Elrenex.Features.Client.Notifications;
using Elrenex.Features.Client.Runner;
using Elrenex.Shared.DataStorage;
using Elrenex.Shared.WebSocket.Notifications;
using RENLELOR.Features.Loading;
using RENLELOR.Features.MainMenu.Notification;
using TORREBEX.UI.Management;
using UnityEngine;
using Elrenex.Service.Worlds;
using Elrenex.Shared.Datas;
using Elrenex.Service.Profile;
using Elrenex._App.Shared.Datas.Notification;
using Elrenex.Core.Ioc;
using Elrenex.Core.ElrenexApiSdk;
using VContainer;
using VContainer.Unity;

namespace RENLELOR.Features.MainMenu.Notifications
{
    [Injectable(Scope.CLIENT_ROOT)]
    public class NotificationActionHandler : MonoBehaviour
    {
        [Inject]
        private FriendServiceClient _friendServiceClient;
        
        [Inject]
        private ProfileServiceClient _profileServiceClient;
        
        [Inject]
        private WorldServiceClient _worldServiceClient;
        
        [Inject]
        private NotificationDataManager _notificationDataManager;
        
        [Inject]
        private JoinWorldRequester _joinWorldRequester;
        
        [Inject]
        private ElrenexApi _elrenexApi;
        
        [Inject]
        private ClientDataStorage _clientDataStorage;
        
        [Inject]
        private ScreenManager _screenManager;
        private NotificationListManager _listManager;
        private PopupHelper _popupHelper;
        
        private const string FRIENDS_REJECTED_MESSAGE_ERR = "Unable to reject the friend request. The request may have expired, or a system error occurred.";
        private const string FRIENDS_REJECTED_TITLE_ERR = "Failed to reject friend request";

        private const string FRIENDS_ACCEPTED_MESSAGE_ERR = "Unable to accept the friend request. The request may have expired, or a system error occurred.";
        private const string FRIENDS_ACCEPTED_TITLE_ERR = "Failed to accept friend request";

        private const string WORLD_JOIN_MESSAGE_ERR = "Unable to join the world. The invitation may have expired, or a system error occurred.";
        private const string WORLD_JOIN_TITLE_ERR = "Failed to join world";

        private const string AVATAR_SHARE_MESSAGE_ERR = "Unable to delete the avatar invite. The request may have expired, or a system error occurred.";
        private const string AVATAR_SHARE_TITLE_ERR = "Failed to delete avatar invite";
        
        /// <summary>
        /// Invitation IDs whose join flow is running; HashSet.Add returns false for an ID already
        /// present, which is what rejects a second tap on the same invite until the first flow
        /// finishes.
        /// </summary>
        private readonly HashSet<string> _worldJoinInvitationsInProgress = new HashSet<string>();

        private void Awake()
        {
            // Without the friend client, Awake returns before looking up the sibling components or
            // subscribing to either event.
            if (_friendServiceClient == null)
            {
                Debug.LogError("FriendServiceClient is not injected properly.");
                return;
            }

            // Both helpers come from the same GameObject, so this component expects a
            // NotificationListManager and a PopupHelper beside it.
            _listManager = GetComponent<NotificationListManager>();
            _popupHelper = GetComponent<PopupHelper>();
            _friendServiceClient.OnFriendRequestActionCompleted += OnFriendRequestCompleted;
            _notificationDataManager.OnNotificationDataChanged += OnNotificationDataChanged;
        }

        private void OnDestroy()
        {
            Cleanup();
        }

        private void Cleanup()
        {
            // The friend client is null-checked because Awake may have returned before subscribing
            // to it.
            if (_friendServiceClient != null)
            {
                _friendServiceClient.OnFriendRequestActionCompleted -= OnFriendRequestCompleted;
            }
            
            _notificationDataManager.OnNotificationDataChanged -= OnNotificationDataChanged;
        }
        
        /// <summary>
        /// Any change to the stored notifications triggers a full reload of the list data.
        /// </summary>
        private void OnNotificationDataChanged()
        {
            _listManager.LoadData();
        }

        public async Task HandleJoinWorldAsync(WorldInviteData worldInviteData)
        {
            // A null invite, a missing invitation ID or an ID already in progress is turned away
            // here with a warning; the Add call both tests and records the ID in one step.
            if (worldInviteData == null || string.IsNullOrEmpty(worldInviteData.invitationId) ||
                !_worldJoinInvitationsInProgress.Add(worldInviteData.invitationId))
            {
                Debug.LogWarning("[JoinWorld] Ignore duplicate invitation flow. invitationId=" +
                                 (worldInviteData?.invitationId ?? "<null>"));
                return;
            }

            // The finally block removes the ID whether the flow returns early, completes or
            // throws, so the same invite can be tried again afterwards; it is only reached after
            // the Add above succeeded.
            try
            {
                await ReadNotificationAsync(worldInviteData);

                WorldData worldData = null;

                // The entityId means different things by action type: for "world.invite.sent" it
                // is the world ID, and for "world.invite.join" it is a session. The world ID is
                // extracted from that session, and the session is copied into session so the
                // confirmed join goes through the session path. Any other action type leaves
                // worldData null, and the flow ends without a popup.
                switch (worldInviteData.actionType)
                {
                    case "world.invite.sent":
                        worldData =
                            await _worldServiceClient.GetWorldByID(worldInviteData.entityId); // entityId = worldID
                        break;

                    case "world.invite.join": // session only
                        var worldID =
                            WorldInviteData.ExtractWorldIDFromSession(
                                worldInviteData.entityId); // entityId = session
                        worldData = await _worldServiceClient.GetWorldByID(worldID);
                        worldInviteData.session = worldInviteData.entityId;
                        break;
                }

                if (worldData == null)
                {
                    return;
                }

                var title = $"Do you want to join {worldData.Metadata.Name}?";

                // On a yes, ShowConfirmAsync itself hides the main menu and starts the loading
                // screen, so HandleJoinWorldConfirmedAsync runs with the loading screen coming up.
                var isConfirm = await _popupHelper.ShowConfirmAsync(title);
                if (isConfirm)
                {
                    await HandleJoinWorldConfirmedAsync(worldData, worldInviteData);
                }
            }
            catch (Exception e)
            {
                _ = e;
                // Exceptions from marking read, fetching the world or the confirm popup end in
                // this join-failure popup; HandleJoinWorldConfirmedAsync catches its own
                // exceptions, so those do not reach here.
                await _popupHelper.ShowErrorAsync(WORLD_JOIN_TITLE_ERR, WORLD_JOIN_MESSAGE_ERR);
            }
            finally
            {
                _worldJoinInvitationsInProgress.Remove(worldInviteData.invitationId);
            }
        }
        
        /// <summary>
        /// Accepts the invitation on the profile service, then joins either directly with the world
        /// data when there is no session or through the session. Only the session path waits for a
        /// join result; on failure or any exception it returns to the main menu through
        /// ShowMainMenu. On success it marks the invite accepted, removes its notification, records
        /// the current world and hides the loading screen.
        /// </summary>
        private async Task HandleJoinWorldConfirmedAsync(WorldData worldData, WorldInviteData inviteData)
        {
            try
            {
                await _profileServiceClient.AcceptInvitationWorldAsync(inviteData.invitationId);
                
                // no session, do a normal join
                if (string.IsNullOrEmpty(inviteData.session))
                {
                    // The direct join is not awaited and returns before the status, removal and
                    // current-world steps below, which only the session path performs.
                    _joinWorldRequester.SendJoinWorldRequest(worldData);
                    return;
                }

                var success = await _joinWorldRequester.SendJoinWorldViaSession(inviteData.session);
                if (!success)
                {
                    _popupHelper.ShowMainMenu();
                    return;
                }

                inviteData.actionStatus = "accepted";

                if (!string.IsNullOrEmpty(inviteData.notificationId))
                {
                    _notificationDataManager.RemoveNotificationById(inviteData.notificationId);
                }
                
                _clientDataStorage.SetCurrentWorld(worldData);
                await _screenManager.Hide<LoadingScreen>();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                _popupHelper.ShowMainMenu();
            }
        }
        
        /// <summary>
        /// Declining needs only an invitation ID. The notification is marked read and the rejection
        /// is sent, and a null or empty result from the service stops before the notification is
        /// deleted.
        /// </summary>
        public async Task HandleDeclineWorldAsync(WorldInviteData worldInviteData)
        {
            try
            {
                if(worldInviteData?.invitationId == null)
                {
                    return;
                }
                await ReadNotificationAsync(worldInviteData);
                
                var result = await _profileServiceClient.RejectInvitationWorldAsync(worldInviteData.invitationId);

                if (string.IsNullOrEmpty(result))
                {
                    return;
                }
               
               
               // DeleteNotificationAsync is async void, so this call is not awaited and this
               // method completes before the removal and list reload finish.
               DeleteNotificationAsync(worldInviteData);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the friend client's completion event: it looks the notification up by the ID it
        /// receives, marks it read, and passes it back to the data manager without changing its
        /// status. If the notification is not a FriendInviteInfo, the cast yields null and
        /// UpdateFriendRequestData does nothing.
        /// </summary>
        private async void OnFriendRequestCompleted(string id)
        {
            try
            {
                var obj = _notificationDataManager.GetNotificationByID(id);

                if (obj == null)
                {
                    return;
                }
                await ReadNotificationAsync(obj);
                UpdateFriendRequestData(obj as FriendInviteInfo);
            }
            catch(Exception e)
            {
                _ = e;
                await _popupHelper.ShowErrorAsync(FRIENDS_ACCEPTED_TITLE_ERR, FRIENDS_ACCEPTED_MESSAGE_ERR);
            }
        }
        public async Task HandleFriendAcceptAsync(FriendInviteInfo friend)
        {
            try
            {
                if (friend == null)
                {
                    return;
                }

                await ReadNotificationAsync(friend);

                var result = await _friendServiceClient.AcceptFriendRequest(friend.receiverId, friend.senderId, friend.invitationId);

                // Only the exact reply "accepted" counts as success; null, empty or any other
                // reply shows the accept error and leaves the status unchanged.
                if (string.IsNullOrEmpty(result) || result != "accepted")
                {
                    await _popupHelper.ShowErrorAsync(FRIENDS_ACCEPTED_TITLE_ERR, FRIENDS_ACCEPTED_MESSAGE_ERR);
                    return;
                }

                UpdateFriendRequestData(friend, "accepted");
            }
            catch (Exception)
            {
                await _popupHelper.ShowErrorAsync(FRIENDS_ACCEPTED_TITLE_ERR, FRIENDS_ACCEPTED_MESSAGE_ERR);
            }
        }

        public async Task HandleFriendRejectAsync(FriendInviteInfo friend)
        {
            try
            {
                if (friend == null)
                {
                    return;
                }

                await ReadNotificationAsync(friend);

                var result = await _friendServiceClient.RejectFriendRequest(friend.receiverId, friend.senderId, friend.invitationId);

                // As with accepting, only the exact reply "rejected" counts as success.
                if (string.IsNullOrEmpty(result) || result != "rejected")
                {
                    await _popupHelper.ShowErrorAsync(FRIENDS_REJECTED_TITLE_ERR, FRIENDS_REJECTED_MESSAGE_ERR);
                    return;
                }
                UpdateFriendRequestData(friend, "rejected");
            }
            catch (Exception e)
            {
                _ = e;
                await _popupHelper.ShowErrorAsync(FRIENDS_REJECTED_TITLE_ERR, FRIENDS_REJECTED_MESSAGE_ERR);
                // After the reject error is shown, the notification is marked read again, which on
                // success reloads the active scroller.
                await ReadNotificationAsync(friend);
            }
        }

        /// <summary>
        /// An empty action leaves actionStatus as it is, which is how OnFriendRequestCompleted
        /// refreshes an item without changing its status; any non-null item is sent to the data
        /// manager under the "social" type.
        /// </summary>
        private void UpdateFriendRequestData(FriendInviteInfo friendInviteInfo, string action = "")
        {
            if (friendInviteInfo == null) {  return;  }
            
            if (!string.IsNullOrEmpty(action))
            {
                friendInviteInfo.actionStatus = action;
            }
            
            _notificationDataManager.UpdateNotifications(friendInviteInfo, "social");
        }
        /// <summary>
        /// Requires a non-null invitation ID, passes the notification ID to the avatar service's
        /// select call, and reloads the list data only when that call reports success.
        /// </summary>
        public async Task HandleAvatarAsync(AvatarInviteData avatarInviteData)
        {
            try
            {
                if (avatarInviteData.invitationId == null)
                {
                    return;
                }
                
                var success = await _elrenexApi.AvatarServiceClient.SelectAvatarByIDAsync(avatarInviteData.notificationId);
                if (success)
                {
                    _listManager.LoadData();
                }
            }
            catch (Exception e)
            {
                _ = e;
                await _popupHelper.ShowErrorAsync(AVATAR_SHARE_TITLE_ERR, AVATAR_SHARE_MESSAGE_ERR);
            }
        }

        /// <summary>
        /// Callers cannot await this async void method; a null notification does nothing. The list
        /// data is reloaded only when the data manager reports that the removal succeeded, and
        /// exceptions are logged rather than shown.
        /// </summary>
        public async void DeleteNotificationAsync(NotificationData notification)
        {
            try
            {
                if(notification== null)
                {
                    return;
                }
                
                var success = await _notificationDataManager.RemoveNotificationsAsync(notification.notificationId);

                if (success)
                {
                    _listManager.LoadData();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Asks the data manager to mark one notification read; only on success does it set the
        /// local isRead flag and reload the active scroller. A failure leaves the flag false and
        /// exceptions are only logged, so callers carry on with their action either way.
        /// </summary>
        public async Task ReadNotificationAsync(NotificationData notificationData)
        {
            try
            {
                var success = await _notificationDataManager.UpdateReadNotificationsAsync(notificationData.notificationId);

                if (success)
                {
                    notificationData.isRead = true;
                    
                    _listManager.ReloadActiveScroller();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Sends the unread IDs of the active tab in one bulk request, and an empty list sends
        /// nothing. On success the active scroller is reloaded; exceptions are logged with their
        /// message only.
        /// </summary>
        public async Task MaskAllAsReadBulkAsync()
        {
            try
            {
                var list = _listManager.GetListIDUnreadActive();
                if (list.Count == 0)
                {
                    return;
                }

                var success = await _notificationDataManager.UpdateReadBulkNotificationsAsync(list);

                if (!success)
                {
                    return;
                }
                
              _listManager.ReloadActiveScroller();
               
            }
            catch (Exception e)
            {
                Debug.Log($"Exception in MarkAllAsReadBulkAsync: {e.Message}");
            }
        }
    }
}
