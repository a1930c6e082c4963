/*
 * Shows an error popup built on ConfirmPopup: cancelling reports false to the confirm callback and
 * hides this popup type, while applying a config also sets the title text and icon when the config
 * provides them and keeps the existing ones otherwise.
 */
using TORREBEX.UI.Components;
using RENLELOR.Features.Popups;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using Elrenex.Core.Ioc;

namespace RENLELOR.Features.MainMenu.Notifications
{
    [Injectable(Scope.CLIENT_ROOT)]
    public class NotificationPopupError : ConfirmPopup
    {
        [SerializeField] private TextMeshProUGUI txtTitle;
        [SerializeField] private Image image;

        public override async void OnClickCancel()
        {
            OnActionConfirm?.Invoke(false);
            await _popupManager.Hide<NotificationPopupError>();
        }
        
        public override void ApplyConfig(PopupConfig config)
        {
            base.ApplyConfig(config);
            
            if (!string.IsNullOrEmpty(config.Title))
            {
                txtTitle.text = config.Title;
            }
            if(config.Icon != null)
            {
                image.sprite = config.Icon;
            }
        }

    }
}
