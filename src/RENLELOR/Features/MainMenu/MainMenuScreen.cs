using TORREBEX.UI.Components;
using UnityEngine;

namespace RENLELOR.Features.MainMenu
{
    /// <summary>The main menu; its left side is a window of panels.</summary>
    public class MainMenuScreen : UIScreen
    {
        public LeftWindow LeftWindow;

        private void Awake()
        {
            if (LeftWindow == null)
                LeftWindow = GetComponentInChildren<LeftWindow>(true);
        }
    }

    /// <summary>The main menu's panels, the first of them its home.</summary>
    public class LeftWindow : MonoBehaviour
    {
        public void ResetAllToHomeScreen()
        {
            for (var i = 0; i < transform.childCount; i++)
                transform.GetChild(i).gameObject.SetActive(i == 0);
        }
    }

    /// <summary>The centre of the screen, where popups open.</summary>
    public class CenterWindow : MonoBehaviour
    {
    }
}
