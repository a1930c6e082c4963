using RENLELOR.Features.MainMenu;
using RENLELOR.Features.MainMenu.Notifications;
using TMPro;
using TORREBEX.UI.Management;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace Elrenex.Examples.ClientHost
{
    /// <summary>
    /// The client scene's UI: the screen, window and popup managers (with the error popup's prefab
    /// instance waiting under the popup manager), the main menu whose left window holds home, and
    /// the notification components' object with its popup helper.
    /// </summary>
    public static class ClientMenuScene
    {
        public static (ScreenManager, PopupManager, WindowManager) Build()
        {
            var ui = new GameObject("UI").transform;
            var screens = Child<ScreenManager>(ui, "ScreenManager");
            var popups = Child<PopupManager>(ui, "PopupManager");
            var windows = Child<WindowManager>(ui, "WindowManager");
            Child<CenterWindow>(windows.transform, "CenterWindow");
            var menu = Child<MainMenuScreen>(screens.transform, "MainMenuScreen");
            menu.LeftWindow = Child<LeftWindow>(menu.transform, "LeftWindow");
            new GameObject("Home").transform.SetParent(menu.LeftWindow.transform, false);

            var error = Child<NotificationPopupError>(popups.transform, "NotificationPopupError");
            UnityHost.SetField(error, "txtTitle", Child<TextMeshProUGUI>(error.transform, "Title"));
            UnityHost.SetField(error, "image", Child<Image>(error.transform, "Icon"));
            UnityHost.SetField(error, "txtMessage", Child<TextMeshProUGUI>(error.transform, "Message"));
            error.gameObject.SetActive(false);

            new GameObject("NotificationActions").AddComponent<PopupHelper>();
            return (screens, popups, windows);
        }

        public static T Child<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
    }
}
