using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BackendStandIn;
using Elrenex._App.Shared.Datas.Notification;
using Elrenex.Features.Client.Notifications;
using Elrenex.Shared.DataStorage;
using Elrenex.Features.Client.Runner;
using EnhancedUI.EnhancedScroller;
using Fusion;
using FusionStandIn;
using RENLELOR.Features.Loading;
using RENLELOR.Features.MainMenu;
using RENLELOR.Features.MainMenu.Notifications;
using RENLELOR.Features.MainMenu.Panels;
using Elrenex.Service.Interaction;
using RENLELOR.Features.Popups;
using TORREBEX.UI.Components;
using TORREBEX.UI.Management;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using static Elrenex.Tests.Notify.NotifyClient;

namespace Elrenex.Tests.Notify
{
    /// <summary>
    /// The client scene's notification panel, actions and event panel, served by the backend stand-in.
    /// </summary>
    public class NotificationTests : IDisposable
    {
        /// <summary>
        /// The tests' numbers come from these four items. n1, n2 and n4 are unread, which gives
        /// three unread cells. n1 and n4 are the world items, which gives two WORLD cells. n3 is an
        /// avatar item that is already read. n1's entity id w7_asia_s1 is the value the session
        /// tests expect the invite to keep as its session name.
        /// </summary>
        private const string Notifications = @"{""items"":[
            {""notification_id"":""n1"",""service_type"":""world"",""action_type"":""world.invite.join"",""entity_id"":""w7_asia_s1"",""invitation_id"":""i1"",""is_read"":false},
            {""notification_id"":""n2"",""service_type"":""social"",""action_type"":""friend.request"",""receiver_id"":""u1"",""sender_id"":""u2"",""invitation_id"":""i2"",""is_read"":false},
            {""notification_id"":""n3"",""service_type"":""avatar"",""invitation_id"":""i3"",""is_read"":true},
            {""notification_id"":""n4"",""service_type"":""world"",""action_type"":""world.invite.sent"",""entity_id"":""w8"",""invitation_id"":""i4"",""is_read"":false}],
            ""has_more"":false,""total"":4}";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own backend and its
        /// own list of recorded requests.
        /// </summary>
        private readonly Backend _backend = Backend.Start();
        /// <summary>
        /// Set only by StartClient, so a test must call it before using either field.
        /// </summary>
        private NotificationActionHandler _handler;
        private NotificationDataManager _data;

        public void Dispose()
        {
            // FusionHost is static, so its start-game answer is cleared here and does not carry
            // into the next test.
            FusionHost.StartGameAnswer = null;
            Stop(_backend);
        }

        private void StartClient()
        {
            // Registered before Start so the answer is ready when the booting scene asks for the
            // list.
            _backend.Rest("GET", "/api/notifications", Notifications);
            Start(_backend);
            _handler = UnityEngine.Object.FindObjectOfType<NotificationActionHandler>();
            _data = Resolve<NotificationDataManager>();
            // Waiting for all four cells ensures the data manager holds every notification before
            // a test looks one up by id.
            Assert.True(UnityHost.RunUntil(() => Cells("ALL_TYPES") == 4));
        }

        /// <summary>
        /// Counts the visible cells of the scroller named after the category; for example,
        /// Cells("WORLD") reads WORLD_Scroller. Find throws unless exactly one such scroller
        /// exists, inactive ones included.
        /// </summary>
        private static int Cells(string category) => Find<EnhancedScroller>(category + "_Scroller").ActiveCellViews.Count;

        /// <summary>
        /// Invokes the click handler directly with a left-button event instead of routing a pointer
        /// through the event system.
        /// </summary>
        private static void Click(Selectable target) =>
            ((IPointerClickHandler)target).OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });

        /// <summary>
        /// Queues a GraphQL answer for the named operation whose data holds one field; for example,
        /// acceptInvitationWorld set to "accepted".
        /// </summary>
        private void Answer(string operation, string field, object value) =>
            _backend.AnswerData(operation, new Dictionary<string, object> { [field] = value });

        /// <summary>
        /// FindObjectOfType gives null when no alert popup is active, and the avatar test relies on
        /// that.
        /// </summary>
        private static AlertDialogPopup Alert() => UnityEngine.Object.FindObjectOfType<AlertDialogPopup>();

        /// <summary>
        /// Turning on Unread switches ShowAll off and leaves n1, n2 and n4. Selecting WORLD hides
        /// the all-types scroller and leaves n1 and n4. Marking all read sends only those two ids,
        /// so n2 stays unread, and the WORLD list empties because its items are no longer unread.
        /// Removing n2 from the data and showing everything again leaves 4 − 1 = 3 cells.
        /// </summary>
        [Fact]
        public void Panel_filters_by_read_state_and_category_and_marks_all_read()
        {
            StartClient();
            // Answers the bulk read request so marking all read succeeds.
            _backend.Rest("PATCH", "/api/notifications/read", "{}");

            Find<Toggle>("Unread").isOn = true;
            Assert.False(Find<Toggle>("ShowAll").isOn);
            Assert.Equal(3, Cells("ALL_TYPES"));
            Find<Toggle>("WORLD").isOn = true;
            Assert.False(Find<EnhancedScroller>("ALL_TYPES_Scroller").gameObject.activeSelf);
            Assert.Equal(2, Cells("WORLD"));

            Click(Find<Button>("MaskAllAsRead"));
            Assert.True(UnityHost.RunUntil(() => Cells("WORLD") == 0));
            Assert.Equal("{\"notification_ids\":[\"n1\",\"n4\"]}", _backend.Requests.Last().Body);
            Assert.True(Find<Button>("MaskAllAsRead").interactable);

            _data.RemoveNotificationById("n2");
            Find<Toggle>("ALL_TYPES").isOn = true;
            Find<Toggle>("ShowAll").isOn = true;
            Assert.Equal(3, Cells("ALL_TYPES"));
        }

        /// <summary>
        /// Runs frames until the flow shows a confirm popup or ends without one. In the second case
        /// the result is null, and the wait stops as soon as the flow ends.
        /// </summary>
        private ConfirmPopup Confirm(Task flow)
        {
            Assert.True(UnityHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<ConfirmPopup>() != null || flow.IsCompleted));
            return UnityEngine.Object.FindObjectOfType<ConfirmPopup>();
        }

        /// <summary>
        /// n4 points at world w8. The queued answers name it Plaza, accept invitation i4, place the
        /// user in region asia and return an empty session. The confirm message is built from the
        /// looked-up name. The JoinWorld request pairs the region from GetCountry with the invite's
        /// world id. Afterwards the invite is read and the loading screen has replaced the main
        /// menu.
        /// </summary>
        [Fact]
        public void World_invitation_confirmed_asks_the_master_server_to_join()
        {
            StartClient();
            // Answers the request that marks n4 read, which the flow sends alongside the join.
            _backend.Rest("PATCH", "/api/notifications/n4/read", "{}");
            Answer("GetWorldByID", "getWorldByID", new { world_id = "w8", metadata = new { name = "Plaza" } });
            Answer("AcceptInvitationWorld", "acceptInvitationWorld", "accepted");
            Answer("GetCountry", "getCountry", new { country = "VN", region = "asia" });
            Answer("JoinWorld", "joinWorld", new { vrWorldSession = "" });

            var join = _handler.HandleJoinWorldAsync((WorldInviteData)_data.GetNotificationByID("n4"));
            var confirm = Confirm(join);
            Assert.Equal("Do you want to join Plaza?", confirm.Config.Message);
            confirm.OnClickConfirm();
            Run(join);
            // Frames keep running after the handler's task ends until the backend has recorded the
            // JoinWorld request.
            Assert.True(UnityHost.RunUntil(() => _backend.Requests.Any(r => r.OperationName == "JoinWorld")));

            Assert.Equal("w8", (string)_backend.Requests.Single(r => r.OperationName == "GetWorldByID").Variables["worldId"]);
            Assert.Equal("i4", (string)_backend.Requests.Single(r => r.OperationName == "AcceptInvitationWorld").Variables["invitationId"]);
            var joinWorld = _backend.Requests.Single(r => r.OperationName == "JoinWorld").Variables;
            Assert.Equal(("asia", "w8"), ((string)joinWorld["region"], (string)joinWorld["worldId"]));
            Assert.True(_data.GetNotificationByID("n4").isRead);
            Assert.False(Resolve<ScreenManager>().GetScreen<MainMenuScreen>().gameObject.activeSelf);
            Assert.True(Resolve<ScreenManager>().GetScreen<LoadingScreen>().gameObject.activeSelf);
        }

        /// <summary>
        /// Shared by both session tests. It confirms the n1 invitation, whose entity id w7_asia_s1
        /// leads to a GetWorldByID call for w7 while the full id is kept on the invite as its
        /// session. Only the read, lookup and accept answers are queued here; a test sets any
        /// Fusion answer before calling it.
        /// </summary>
        private WorldInviteData ConfirmSessionInvitation()
        {
            _backend.Rest("PATCH", "/api/notifications/n1/read", "{}");
            Answer("GetWorldByID", "getWorldByID", new { world_id = "w7", metadata = new { name = "Stage" } });
            Answer("AcceptInvitationWorld", "acceptInvitationWorld", "accepted");
            var invite = (WorldInviteData)_data.GetNotificationByID("n1");
            var join = _handler.HandleJoinWorldAsync(invite);
            Confirm(join).OnClickConfirm();
            Run(join);
            Assert.Equal("w7", (string)_backend.Requests.Single(r => r.OperationName == "GetWorldByID").Variables["worldId"]);
            Assert.Equal("w7_asia_s1", invite.session);
            return invite;
        }

        /// <summary>
        /// A confirmed session invite makes w7 the current world and gives the runner session
        /// w7_asia_s1. n1 leaves both the data and the panel (4 − 1 = 3 cells), and no loading
        /// screen is left showing.
        /// </summary>
        [Fact]
        public void Session_invitation_joins_the_session_and_leaves_the_list()
        {
            StartClient();

            ConfirmSessionInvitation();

            Assert.Equal("w7", Resolve<ClientDataStorage>().CurrentWorld.WorldId);
            Assert.Equal("w7_asia_s1", UnityEngine.Object.FindObjectOfType<ClientRunner>().GetCurrentSessionName());
            Assert.Null(_data.GetNotificationByID("n1"));
            Assert.Equal(3, Cells("ALL_TYPES"));
            Assert.False(Resolve<ScreenManager>().GetScreen<LoadingScreen>().gameObject.activeSelf);
        }

        /// <summary>
        /// When the session start is refused, the client returns to the main menu and clears its
        /// current world. n1 stays in the data as the very same object, so the invitation can be
        /// used again.
        /// </summary>
        [Fact]
        public void Session_invitation_whose_session_is_refused_goes_back_to_the_main_menu()
        {
            StartClient();
            // Set before the flow so the session start that follows is refused with GameNotFound.
            FusionHost.AnswerWith(ShutdownReason.GameNotFound);

            var invite = ConfirmSessionInvitation();
            Assert.True(UnityHost.RunUntil(() => Resolve<ScreenManager>().GetScreen<MainMenuScreen>().gameObject.activeSelf));

            Assert.False(Resolve<ScreenManager>().GetScreen<LoadingScreen>().gameObject.activeSelf);
            Assert.Same(invite, _data.GetNotificationByID("n1"));
            Assert.Null(Resolve<ClientDataStorage>().CurrentWorld);
        }

        /// <summary>
        /// A GraphQL error on the world lookup ends the flow without a confirm popup and shows an
        /// error alert titled "Failed to join world". The invite is still marked read. A second
        /// attempt issues a second GetWorldByID, so the failure does not block a retry.
        /// </summary>
        [Fact]
        public void Refused_world_invitation_shows_the_error_and_can_be_tried_again()
        {
            StartClient();
            _backend.Rest("PATCH", "/api/notifications/n4/read", "{}");
            // An errors body in place of data makes the lookup fail.
            _backend.Answer("GetWorldByID", "{\"errors\":[{\"message\":\"invitation expired\"}]}");
            var invite = (WorldInviteData)_data.GetNotificationByID("n4");

            Run(_handler.HandleJoinWorldAsync(invite));

            Assert.Equal(AlertType.Error, Alert().Type);
            Assert.Equal("Failed to join world", Alert().Config.Title);
            Assert.True(invite.isRead);
            Run(_handler.HandleJoinWorldAsync(invite));
            Assert.Equal(2, _backend.Requests.Count(r => r.OperationName == "GetWorldByID"));
        }

        /// <summary>
        /// Only the accepted outcome counts as success. "expired" shows the failure alert and
        /// leaves actionStatus null, while "accepted" and "rejected" are copied into actionStatus.
        /// The accept request carries receiver u1, sender u2 and invitation i2, taken from n2's
        /// fields.
        /// </summary>
        [Fact]
        public void Friend_request_answers_follow_the_returned_status()
        {
            StartClient();
            _backend.Rest("PATCH", "/api/notifications/n2/read", "{}");
            var friend = (FriendInviteInfo)_data.GetNotificationByID("n2");

            Answer("AcceptFriendRequest", "acceptFriendRequest", new { status = "expired" });
            Run(_handler.HandleFriendAcceptAsync(friend));
            var alert = Alert();
            Assert.Equal("Failed to accept friend request", alert.Config.Title);
            Assert.Null(friend.actionStatus);

            // Hides the first alert so the next check can tell whether a successful accept brings
            // it back.
            alert.gameObject.SetActive(false);
            Answer("AcceptFriendRequest", "acceptFriendRequest", new { status = "accepted" });
            Run(_handler.HandleFriendAcceptAsync(friend));
            Assert.False(alert.gameObject.activeSelf);
            Assert.Equal("accepted", friend.actionStatus);
            // The accept is expected to be the last request the backend recorded.
            var sent = _backend.Requests.Last().Variables;
            Assert.Equal(("u1", "u2", "i2"), ((string)sent["receiverId"], (string)sent["senderId"], (string)sent["invitationId"]));

            Answer("RejectFriendRequest", "rejectFriendRequest", new { status = "rejected" });
            Run(_handler.HandleFriendRejectAsync(friend));
            Assert.Equal("rejected", friend.actionStatus);
        }

        /// <summary>
        /// The read request for n4 fails, yet the decline still removes it. isRead stays false, and
        /// both the panel and the data drop n4, leaving three cells.
        /// </summary>
        [Fact]
        public void Declined_invitation_is_deleted_and_a_refused_read_leaves_it_unread()
        {
            StartClient();
            // Answered with HTTP status 500, so marking n4 read fails.
            _backend.Rest("PATCH", "/api/notifications/n4/read", "{}", 500);
            _backend.Rest("DELETE", "/api/notifications/n4", "{}");
            Answer("RejectInvitationWorld", "rejectInvitationWorld", "rejected");
            var invite = (WorldInviteData)_data.GetNotificationByID("n4");

            Run(_handler.HandleDeclineWorldAsync(invite));

            Assert.False(invite.isRead);
            Assert.True(UnityHost.RunUntil(() => Cells("ALL_TYPES") == 3));
            Assert.Null(_data.GetNotificationByID("n4"));
        }

        /// <summary>
        /// The SelectAvatar request carries the notification id n3, not the invitation id i3, and
        /// success shows no alert.
        /// </summary>
        [Fact]
        public void Avatar_invitation_selects_the_avatar()
        {
            StartClient();
            Answer("SelectAvatar", "selectAvatar", true);

            Run(_handler.HandleAvatarAsync((AvatarInviteData)_data.GetNotificationByID("n3")));

            Assert.Equal("n3", (string)_backend.Requests.Single(r => r.OperationName == "SelectAvatar").Variables["selectAvatarId"]);
            Assert.Null(Alert());
        }

        /// <summary>
        /// The EventItem row is EventsPanel's single row, and its view model is the component on
        /// its own object. Its private service and window manager fields hold the same instances
        /// the root container resolves.
        /// </summary>
        [Fact]
        public void Event_panel_row_is_bound_by_the_root_scope()
        {
            StartClient();
            var row = Find<EventItemRowCellView>("EventItem");

            Assert.Same(row, Find<EventCategoriesCellView>("EventsPanel").rowCellViews.Single());
            Assert.Same(row.GetComponent<EventItemViewModel>(), row.EventItemViewModel);
            Assert.Same(Resolve<InteractionServiceClient>(), UnityHost.GetField<InteractionServiceClient>(row, "_interactionServiceClient"));
            Assert.Same(Resolve<WindowManager>(), UnityHost.GetField<WindowManager>(row, "_windowManager"));
        }
    }
}
