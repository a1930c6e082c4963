namespace Elrenex.Core.Settings
{
    public enum AntiAliasingLevel { Disable, x2, x4, x8, x16 }

    /// <summary>
    /// Cast to the index of the engine's quality level, in Unity's default order.
    /// </summary>
    public enum QualityPresetLevel { VeryLow, Low, Medium, High, VeryHigh, Ultra }

    public enum ShadowQualityLevel { Low, Medium, High }

    public enum LODLevel { Low, Medium, High }

    public enum EffectIntensityLevel { Low, Medium, High }

    public enum NotificationIconDisplayMode { ALWAYS_ON, AUTO_HIDE }

    public enum ControllerMode { Default }

    public enum KeyboardMode { Default }

    public enum MouseMode { Default }

    public enum GamepadMode { Default }

    public enum CountryType { }

    public enum TimezoneType { }
}
