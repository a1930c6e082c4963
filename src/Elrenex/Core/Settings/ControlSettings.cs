/*
 * Stores input preferences as a ScriptableObject asset: controller, keyboard, mouse and gamepad
 * modes, mouse sensitivity, look inversion and a teleport toggle. Each public setter stores its
 * value, clamping the sensitivity first, and then calls the inherited ApplySettings with this
 * instance so OnSettingsChanged reaches subscribers. Reset restores only the four mode fields.
 */
using Elrenex.Core.Settings;
using UnityEngine; 

namespace Elrenex.Core.Settings
{
    [System.Serializable]
    [CreateAssetMenu(
    fileName = "GlobalControlSettings",
    menuName = "TORREBEX_GLOBAL_SETTINGS/Control"
    )]
    public class ControlSettings : BaseSettings<ControlSettings>
    {
        [Header("Controller Settings")]
        [SerializeField] private ControllerMode _controllerMode;

        [Header("Keyboard Settings")]
        [SerializeField] private KeyboardMode _keyboardMode;

        [Header("Mouse Settings")]
        [SerializeField] private MouseMode _mouseMode;

        [Header("Gamepad Settings")]
        [SerializeField] private GamepadMode _gamepadMode;

        /// <summary>
        /// The Range attribute only limits the Inspector slider. The MouseSensitivity setter
        /// applies the same 0–100 bound for code writes.
        /// </summary>
        [Header("Mouse Sensitivity Settings")]
        [SerializeField] [Range(0f, 100f)] private float _mouseSensitivity = 50f;

        [Header("Invert Mouse Look")]
        [SerializeField] private bool _invertMouseLook;

        [Header("Hold Q Teleport ")]
        [SerializeField] private bool enableTeleport;

        public ControllerMode ControllerMode
        {
            get => _controllerMode;
            set
            {
                _controllerMode = value;
                // ApplySettings(this) copies the fields onto themselves and then fires the change
                // event, so every assignment through a property notifies listeners.
                ApplySettings(this);
            }
        }

        public KeyboardMode KeyboardMode
        {
            get => _keyboardMode;
            set
            {
                _keyboardMode = value;
                ApplySettings(this);
            }
        }

        public MouseMode MouseMode
        {
            get => _mouseMode;
            set
            {
                _mouseMode = value;
                ApplySettings(this);
            }
        }

        public GamepadMode GamepadMode
        {
            get => _gamepadMode;
            set
            {
                _gamepadMode = value;
                ApplySettings(this);
            }
        }

        /// <summary>
        /// Only the four mode enums go back to their Default members, while sensitivity, look
        /// inversion and teleport keep their current values. The fields are written directly, so no
        /// OnSettingsChanged is raised by this method.
        /// </summary>
        public void Reset()
        {
            _controllerMode = ControllerMode.Default;
            _keyboardMode = KeyboardMode.Default;
            _mouseMode = MouseMode.Default;
            _gamepadMode = GamepadMode.Default;
        }

        public float MouseSensitivity
        {
            get => _mouseSensitivity;

            set
            {
                // Values outside 0–100 are clamped, so 150 stores 100 and -5 stores 0.
                _mouseSensitivity = Mathf.Clamp(value, 0f, 100f);
                ApplySettings(this);
            }
        }

        public bool InvertMouseLook
        {
            get => _invertMouseLook;

            set
            {
                _invertMouseLook = value;
                ApplySettings(this);
            }
        }

        public bool EnableTeleport
        {
            get => enableTeleport;

            set
            {
                enableTeleport = value;
                ApplySettings(this);
            }
        }
    }
}
