// Stand-in for Unity's Screen and QualitySettings: the window and quality values the game sets, stored and read back.

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }
    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

    /// <summary>A headless 1920x1080 window; SetResolution takes effect at once.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            // Here the new size shows at once; Unity applies it only when the current frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }

        internal static void Reset() { width = 1920; height = 1080; fullScreenMode = FullScreenMode.FullScreenWindow; }

        public static void SetResolution(int width, int height, bool fullscreen) =>
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
    }

    public static class QualitySettings
    {
        /// <summary>
        /// A fixed list; Unity lists the quality levels set up in the project.
        /// </summary>
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        /// <summary>
        /// Empty, so no setting below changes; Unity's call applies the chosen level's
        /// antiAliasing, shadows, vSyncCount and the rest.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { }

        internal static void Reset()
        {
            antiAliasing = 0; shadowResolution = ShadowResolution.Medium; shadows = ShadowQuality.All; lodBias = 1f; vSyncCount = 1;
        }

        public static int antiAliasing { get; set; }
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static float lodBias { get; set; } = 1f;
        public static int vSyncCount { get; set; } = 1;
    }
}

namespace UnityStandIn
{
    /// <summary>The engine state of these modules, back to its start; for UnityHost.Boot to call.</summary>
    internal static class ModulesState
    {
        internal static void Reset()
        {
            UnityEngine.Screen.Reset();
            UnityEngine.QualitySettings.Reset();
            UnityEngine.EventSystems.EventSystem.current = null;
            TMPro.TMP_Text.Reset();
            UnityEngine.Physics.Reset();
        }
    }
}
