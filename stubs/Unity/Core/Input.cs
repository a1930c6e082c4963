// Stand-in for Unity's legacy Input, KeyCode and Cursor: state set by UnityHost.SetKey/SetMouseButton/SetAxis.
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public enum KeyCode
    {
        /// <summary>
        /// Only a few of Unity's key codes are defined here, with Unity's values.
        /// </summary>
        None = 0, Escape = 27, A = 97, D = 100, S = 115, W = 119,
        RightShift = 303, LeftShift = 304, RightControl = 305,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    /// <summary>Keys, mouse buttons and axes; a press or release shows in GetKeyDown/Up during the next frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> Down = new HashSet<KeyCode>(), Up = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> NextDown = new HashSet<KeyCode>(), NextUp = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetMouseButton(int button) => Held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => Down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => Up.Contains(KeyCode.Mouse0 + button);
        /// <summary>
        /// An unknown axis gives 0 here, while Unity throws an ArgumentException for an axis not
        /// set up.
        /// </summary>
        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out var v) ? v : 0f;
        /// <summary>
        /// This returns the same value as GetAxis here, while in Unity only GetAxis smooths
        /// keyboard input.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        internal static void Set(KeyCode key, bool down)
        {
            if (down ? !Held.Add(key) : !Held.Remove(key)) return;
            (down ? NextDown : NextUp).Add(key);
        }

        /// <summary>Start of a frame: the presses/releases since the last frame become this frame's Down/Up.</summary>
        internal static void NewFrame()
        {
            (Down, NextDown) = (NextDown, Down);
            (Up, NextUp) = (NextUp, Up);
            NextDown.Clear();
            NextUp.Clear();
        }

        internal static void Reset()
        {
            Held.Clear(); Down.Clear(); Up.Clear(); NextDown.Clear(); NextUp.Clear(); Axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}
