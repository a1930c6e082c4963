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
    /// What the client scene's UI managers hold: the main menu whose left window holds home and the
    /// panels, the centre window, the error popup's prefab instance waiting under the popup manager,
    /// and the notification components' object with its popup helper.
    /// </summary>
    public static class ClientMenuScene
    {
        public static void Build(ScreenManager screens, PopupManager popups, WindowManager windows)
        {
            Child<CenterWindow>(windows.transform, "CenterWindow");
            var menu = Child<MainMenuScreen>(screens.transform, "MainMenuScreen");
            menu.LeftWindow = Child<LeftWindow>(menu.transform, "LeftWindow");
            new GameObject("Home").transform.SetParent(menu.LeftWindow.transform, false);

            var error = Child<NotificationPopupError>(popups.transform, "NotificationPopupError");
            UnityHost.SetField(error, "txtTitle", Child<TextMeshProUGUI>(error.transform, "Title"));
            UnityHost.SetField(error, "image", Child<Image>(error.transform, "Icon"));
            UnityHost.SetField(error, "txtMessage", Child<TextMeshProUGUI>(error.transform, "Message"));
            error.gameObject.SetActive(false);

            ClientNotificationScene.Build(menu.LeftWindow, Child<PopupHelper>(screens.transform, "NotificationActions"));
        }

        public static T Child<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
    }
}
