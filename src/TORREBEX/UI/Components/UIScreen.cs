using TORREBEX.UI.Management;
using UnityEngine;

namespace TORREBEX.UI.Components
{
    /// <summary>
    /// A full screen of the UI; ScreenManager shows (activates) and hides (deactivates) it.
    /// </summary>
    public abstract class UIScreen : MonoBehaviour
    {
        internal void Apply(ScreenConfig config)
        {
            if (config == null)
                return;
            if (config.Scale.HasValue)
                transform.localScale = config.Scale.Value;
        }
    }
}
