// Stand-in for the Input System's actions (InputAction, InputActionProperty/Reference/Asset, controls, devices): a run sets each action's value and press.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// An action bound to controls. A disabled action reads as released with a default value.
    /// SetValue/SetPressed/Bind are the device's part (what a run sets); a press or release shows
    /// in WasPerformed/WasReleasedThisFrame during the next frame.
    /// </summary>
    public class InputAction
    {
        private readonly List<InputControl> _controls = new List<InputControl>();
        private object _value;
        private bool _pressed;
        private int _pressFrame = -1, _releaseFrame = -1;

        public InputAction(string name = null) { this.name = name; }

        public string name { get; }
        public bool enabled { get; private set; }
        public IReadOnlyList<InputControl> controls => _controls;
        public bool triggered => WasPerformedThisFrame();

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        public T ReadValue<T>() where T : struct => enabled && _value is T v ? v : default;
        public bool IsPressed() => enabled && _pressed;
        public bool WasPerformedThisFrame() => enabled && _pressFrame == Time.frameCount;
        public bool WasReleasedThisFrame() => enabled && _releaseFrame == Time.frameCount;

        public void Bind(InputControl control) => _controls.Add(control);
        public void SetValue<T>(T value) where T : struct => _value = value;
        public void SetPressed(bool pressed)
        {
            if (_pressed == pressed) return;
            _pressed = pressed;
            if (pressed) _pressFrame = Time.frameCount + 1;
            else _releaseFrame = Time.frameCount + 1;
        }

        public struct CallbackContext { }
    }

    [System.Serializable]
    public struct InputActionProperty
    {
        [SerializeField] private InputAction m_Action;

        public InputActionProperty(InputAction action) { m_Action = action; }

        public InputAction action => m_Action;
    }

    public class InputActionReference : ScriptableObject { }

    /// <summary>An asset of actions; Enable/Disable switch all of them.</summary>
    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputAction> _actions = new List<InputAction>();

        /// <summary>Adds an action to the asset (what the asset editor does).</summary>
        public InputAction AddAction(string name)
        {
            var action = new InputAction(name);
            _actions.Add(action);
            return action;
        }

        public void Enable() { foreach (var a in _actions) a.Enable(); }
        public void Disable() { foreach (var a in _actions) a.Disable(); }
    }

    public class InputControl
    {
        private readonly InputDevice _device;

        public InputControl(InputDevice device, string name) { _device = device; this.name = name; }

        public string name { get; }
        public InputDevice device => _device ?? this as InputDevice;
    }

    /// <summary>A device; it keeps the haptic impulses sent to it.</summary>
    public class InputDevice : InputControl
    {
        public InputDevice(string name) : base(null, name) { }

        public List<(float Amplitude, float Frequency, float Duration)> receivedImpulses { get; } = new List<(float, float, float)>();
    }
}
