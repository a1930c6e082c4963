using System;
using TMPro;
using TORREBEX.UI.Management;
using UnityEngine;

namespace TORREBEX.UI.Components
{
    /// <summary>
    /// What a popup shows.
    /// </summary>
    public class PopupConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public Sprite Icon { get; set; }
    }

    /// <summary>
    /// A popup shown by PopupManager under a window; its message text shows the config's message.
    /// </summary>
    public abstract class UIPopup : MonoBehaviour
    {
        [SerializeField] protected TMP_Text txtMessage;
        protected PopupManager _popupManager;

        public PopupConfig Config { get; private set; }

        internal void Attach(PopupManager popupManager)
        {
            _popupManager = popupManager;
        }

        public virtual void ApplyConfig(PopupConfig config)
        {
            Config = config;
            if (txtMessage != null && config != null)
                txtMessage.text = config.Message;
        }
    }

    /// <summary>
    /// A yes/no question: OnActionConfirm gets true for yes and false for no.
    /// </summary>
    public class ConfirmPopup : UIPopup
    {
        public Action<bool> OnActionConfirm;

        public virtual void OnClickConfirm()
        {
            OnActionConfirm?.Invoke(true);
        }

        public virtual void OnClickCancel()
        {
            OnActionConfirm?.Invoke(false);
        }
    }
}
