/*
 * Shows the popups and screens that notification actions need: error alerts, a yes-or-no
 * confirmation whose answer can be awaited, the loading screen and a return to the main menu.
 * Popups are placed under the center window's transform. Confirming a dialog also hides the main
 * menu and starts the loading screen before the awaited answer is delivered.
 */
using System;
using System.Threading.Tasks;
using Elrenex.Core.Ioc;
using TORREBEX.UI;
using TORREBEX.UI.Components;
using TORREBEX.UI.Management;
using RENLELOR.Features.Loading;
using RENLELOR.Features.Popups;
using UnityEngine;
using VContainer;

namespace RENLELOR.Features.MainMenu.Notifications
{
    [Injectable(Scope.CLIENT_ROOT)]
    public class PopupHelper : MonoBehaviour
    {
        [Inject]
        private PopupManager _popupManager;
        
        [Inject]
        private WindowManager _windowManager;
        
        [Inject]
        private ScreenManager _screenManager;

        public void Cleanup()
        {
        }

        /// <summary>
        /// Errors while showing the alert are logged and not rethrown, so callers already inside
        /// catch blocks can await this without a further exception.
        /// </summary>
        public async Task ShowErrorAsync(string title, string message)
        {
            try
            {
                var config = new AlertDialogConfig
                {
                    Type = AlertType.Error,
                    Title = title,
                    Message = message
                };
 
                await _popupManager.Show<AlertDialogPopup>(
                    _windowManager.GetWindow<CenterWindow>().transform,
                    false,
                    config, 
                    false
                );
            }
            catch (Exception)
            {
                Debug.LogError("Failed to show error popup.");
            }
        }
        /// <summary>
        /// Shows a confirmation popup. Returns true if confirmed.
        /// </summary>
        public async Task<bool> ShowConfirmAsync(string message)
        {
            var config = new PopupConfig
            {
                Message = message,
            };
            
            var popup = await _popupManager.Show<ConfirmPopup>(
                _windowManager.GetWindow<CenterWindow>().transform,false, config, false);
        
            // The popup reports its answer through OnActionConfirm, so a TaskCompletionSource
            // turns that callback into the task this method awaits; the handler unsubscribes
            // itself first, so later answers do not run it again.
            var tcs = new TaskCompletionSource<bool>();
            System.Action<bool> confirmHandler = null;
        
            try
            {
                // Attach the confirm handler (Button Yes or No)
                confirmHandler = async (isComfirm) =>
                {
                    if (popup != null)
                    {
                        popup.OnActionConfirm -= confirmHandler;
                    }
                
                    try
                    {
                        // The confirm popup is hidden for both answers; only a yes also hides the
                        // main menu and starts the loading screen, and an exception in these steps
                        // faults the returned task instead of giving a result.
                        await _popupManager.Hide<ConfirmPopup>();
                        if (isComfirm)
                        {
                            await _screenManager.Hide<MainMenuScreen>();
                            // ShowLoadingScreen is async void, so the result is set without
                            // waiting for the loading screen to finish appearing.
                            ShowLoadingScreen();
                        }
                        tcs.TrySetResult(isComfirm);
                    }
                    catch (Exception ex)
                    {
                        tcs.TrySetException(ex);
                    }
                };

                popup.OnActionConfirm += confirmHandler;
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            // Return the result task
            return await tcs.Task;
        }
        
        private async void ShowLoadingScreen()
        {
            try
            {
                // The loading screen receives a fixed welcome text and a uniform scale of 0.0008
                // on each axis; failures are ignored.
                var config = new ScreenConfig()
                    .GetBuilder()
                    .WithData("Welcome to the Loading!")
                    .WithScale(new Vector3(0.0008f, 0.0008f, 0.0008f))
                    .Build();
                await _screenManager.Show<LoadingScreen>(false, config);
            }
            catch (Exception)
            {
                // ignored
            }
        }
        
        /// <summary>
        /// Reverses the confirmed-join state by hiding the loading screen and any confirm popup,
        /// then showing the main menu again; it is async void with errors ignored, so callers
        /// continue at once.
        /// </summary>
        public async void ShowMainMenu()
        {
            try
            {
                await _screenManager.Hide<LoadingScreen>();
                await _popupManager.Hide<ConfirmPopup>();
                await _screenManager.Show<MainMenuScreen>(false);
            }
            catch (Exception)
            {
                
            }
        }
    }
}
