/*
 * An alert popup takes its kind from an AlertDialogConfig after the base popup stores the config
 * and shows its message; any other config, or null, gives Info.
 */
using TORREBEX.UI.Components;

namespace RENLELOR.Features.Popups
{
    public enum AlertType
    {
        Info,
        Error
    }

    public class AlertDialogConfig : PopupConfig
    {
        public AlertType Type { get; set; }
    }

    /// <summary>
    /// A message with its kind (info, error).
    /// </summary>
    public class AlertDialogPopup : UIPopup
    {
        public AlertType Type { get; private set; }

        public override void ApplyConfig(PopupConfig config)
        {
            base.ApplyConfig(config);
            Type = config is AlertDialogConfig alert ? alert.Type : AlertType.Info;
        }
    }
}
