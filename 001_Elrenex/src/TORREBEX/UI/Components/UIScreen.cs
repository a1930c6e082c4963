using TORREBEX.UI.Management;
using UnityEngine;

namespace TORREBEX.UI.Components
{
    /// <summary>
    /// A full screen of the UI; ScreenManager shows (activates) and hides (deactivates) it.
    /// </summary>
    public abstract class UIScreen : MonoBehaviour
    {
        /// <summary>What the screen was last shown with (ScreenConfig's data), or null.</summary>
        public object Data { get; private set; }

        internal void Apply(ScreenConfig config)
        {
            if (config == null)
                return;
            Data = config.Data;
            if (config.Scale.HasValue)
                transform.localScale = config.Scale.Value;
        }
    }
}
