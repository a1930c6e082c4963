/*
 * Checks PopupHelper and the error popup on a booted client scene with no backend answers queued.
 * Cancelling a confirm resolves it to false and leaves the main menu showing. ShowMainMenu swaps
 * the loading screen back for the main menu. The error popup shows its title, message and icon,
 * and reports a cancel through OnActionConfirm.
 */
using System;
using BackendStandIn;
using RENLELOR.Features.Loading;
using RENLELOR.Features.MainMenu;
using RENLELOR.Features.MainMenu.Notifications;
using TMPro;
using TORREBEX.UI.Components;
using TORREBEX.UI.Management;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using static Elrenex.Tests.Notify.NotifyClient;

namespace Elrenex.Tests.Notify
{
    public class PopupTests : IDisposable
    {
        private readonly Backend _backend = Backend.Start();

        public void Dispose() => Stop(_backend);

        [Fact]
        public void Confirm_cancel_back_to_the_main_menu_and_the_error_popup()
        {
            Start(_backend);
            var helper = UnityEngine.Object.FindObjectOfType<PopupHelper>();
            var screens = Resolve<ScreenManager>();

            var answer = helper.ShowConfirmAsync("Join?");
            // One frame runs so the confirm popup exists before it is looked up.
            UnityHost.Frame();
            UnityEngine.Object.FindObjectOfType<ConfirmPopup>().OnClickCancel();
            Assert.False(Run(answer));
            Assert.True(screens.GetScreen<MainMenuScreen>().gameObject.activeSelf);

            // Builds the loading-screen state that ShowMainMenu has to undo.
            Run(screens.Show<LoadingScreen>());
            screens.Hide<MainMenuScreen>();
            helper.ShowMainMenu();
            Assert.True(UnityHost.RunUntil(() => screens.GetScreen<MainMenuScreen>().gameObject.activeSelf));
            Assert.False(screens.GetScreen<LoadingScreen>().gameObject.activeSelf);

            var icon = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
            var error = Run(Resolve<PopupManager>().Show<NotificationPopupError>(Resolve<WindowManager>().GetWindow<CenterWindow>().transform, false,
                new PopupConfig { Title = "Oops", Message = "It failed", Icon = icon }, false));
            Assert.Equal("Oops", Find<TextMeshProUGUI>("Title").text);
            Assert.Equal("It failed", Find<TextMeshProUGUI>("Message").text);
            Assert.Same(icon, Find<Image>("Icon").sprite);
            // Starts as null, so the assertion below fails unless OnActionConfirm is raised with
            // false.
            bool? confirmed = null;
            error.OnActionConfirm += value => confirmed = value;
            error.OnClickCancel();
            Assert.True(UnityHost.RunUntil(() => !error.gameObject.activeSelf));
            Assert.False(confirmed);
        }
    }
}
