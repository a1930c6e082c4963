/*
 * Holds notification preferences as a settings asset: a global display toggle, display time, icon
 * opacity, a dropdown type, and an enable flag, countdown and end-time string for each of the
 * system, avatar, social, world and event categories. Each public setter writes its backing field
 * and then calls the base class's ApplySettings with this object. The end-time strings are private
 * fields without SerializeField, so Unity does not keep them in the asset. Json.NET still reads
 * and writes them through their public properties.
 */
using System;
using UnityEngine;

namespace Elrenex.Core.Settings
{
    [Serializable]
    [CreateAssetMenu(fileName = "GlobalNotificationSettings", menuName = "TORREBEX_GLOBAL_SETTINGS/Notification")]
    public class NotificationSettings : BaseSettings<NotificationSettings>
    {
        /// <summary>
        /// No public property exposes this field, so Json.NET's default contract, which the
        /// settings JSON uses, neither writes nor reads it; within this class only Reset assigns
        /// it.
        /// </summary>
        [Header("Notification Icon Display Mode")]
        [SerializeField] private NotificationIconDisplayMode notificationIconDisplayMode;

        [Header("Notification Settings")]
        [SerializeField] private bool displayNotifications = true;
        
        /// <summary>
        /// Two properties share this backing field, AllNotificationCountDown and
        /// DisplayNotificationCountDown, so writing either one changes what the other returns.
        /// </summary>
        [SerializeField] private int displayNotificationCountDown = 0;
        private string _displayNotificationsEndTime;

        [Header("Notification Dropdown Settings")]
        [SerializeField] private int notificationDropdownType = 0;
        
        /// <summary>
        /// The Range attributes bound only the inspector sliders; the TimeDisplayNotification and
        /// IconOpacityNotification setters store whatever value code gives them, even outside 5 to
        /// 30 and 0.02 to 1.
        /// </summary>
        [Range(5, 30)]
        [SerializeField] private float timeDisplayNotification = 15f;
        
        [Range(0.02f, 1f)]
        [SerializeField] private float iconOpacityNotification = 0.5f;
        
        /// <summary>
        /// Each category follows the same pattern: an enable flag, an integer countdown and an
        /// end-time string, which this class stores independently. The flag and countdown are saved
        /// in the asset, while the end time exists only in memory and in the JSON.
        /// </summary>
        [SerializeField] private bool systemNotificationEnable = true;
        [SerializeField] private int systemNotificationCountDown = 0;
        private string _systemNotificationEndTime;
        
        [SerializeField] private bool avatarNotificationEnable = true;
        [SerializeField] private int avatarNotificationCountDown = 0;
        private string _avatarNotificationEndTime;
        
        [SerializeField] private bool socialNotificationEnable = true;
        [SerializeField] private int socialNotificationCountDown = 0;
        private string _socialNotificationEndTime;
        
        [SerializeField] private bool worldNotificationEnable = true;
        [SerializeField] private int worldNotificationCountDown = 0;
        private string _worldNotificationEndTime;
        
        [SerializeField] private bool eventNotificationEnable = true;
        [SerializeField] private int eventNotificationCountDown = 0;
        private string _eventNotificationEndTime;
        
        #region Fields & Properties

        /// <summary>
        /// Turning this off leaves every per-category flag as it is; the global toggle and the
        /// category toggles are stored separately.
        /// </summary>
        public bool DisplayNotifications
        {
            get => displayNotifications;
            set
            {
                displayNotifications = value;
                ApplySettings(this);
            }
        }

        public int AllNotificationCountDown
        {
            get => displayNotificationCountDown;
            set
            {
                displayNotificationCountDown = value;
                ApplySettings(this);
            }
        }

        /// <summary>
        /// The value is kept as an unparsed string with no format check here, so whatever callers
        /// store comes back unchanged and goes into the saved JSON that way.
        /// </summary>
        public string AllNotificationEndTime
        {
            get => _displayNotificationsEndTime;
            set
            {
                _displayNotificationsEndTime = value;
                ApplySettings(this);
            }
        }
        
        /// <summary>
        /// Plain integer with no range check in this class; Reset does not touch it.
        /// </summary>
        public int NotificationDropdownType
        {
            get => notificationDropdownType;
            set
            {
                notificationDropdownType = value;
                ApplySettings(this);
            }
        }

        public float TimeDisplayNotification
        {
            get => timeDisplayNotification;
            set
            {
                timeDisplayNotification = value;
                ApplySettings(this);
            }
        }

        public float IconOpacityNotification
        {
            get => iconOpacityNotification;
            set
            {
                iconOpacityNotification = value;
                ApplySettings(this);
            }
        }

        public bool SystemNotificationEnable
        {
            get => systemNotificationEnable;
            set
            {
                systemNotificationEnable = value;
                ApplySettings(this);
            }
        }

        public int SystemNotificationCountDown
        {
            get => systemNotificationCountDown;
            set
            {
                systemNotificationCountDown = value;
                ApplySettings(this);
            }
        }

        public string SystemNotificationEndTime
        {
            get => _systemNotificationEndTime;
            set
            {
                _systemNotificationEndTime = value;
                ApplySettings(this);
            }
        }

        public int EventNotificationCountDown
        {
            get => eventNotificationCountDown;
            set
            {
                eventNotificationCountDown = value;
                ApplySettings(this);
            }
        }

        public bool EventNotificationEnable
        {
            get => eventNotificationEnable;
            set
            {
                eventNotificationEnable = value;
                ApplySettings(this);
            }
        }

        public string EventNotificationEndTime
        {
            get => _eventNotificationEndTime;
            set
            {
                _eventNotificationEndTime = value;
                ApplySettings(this);
            }
        }

        public int SocialNotificationCountDown
        {
            get => socialNotificationCountDown;
            set
            {
                socialNotificationCountDown = value;
                ApplySettings(this);
            }
        }

        public string SocialNotificationEndTime
        {
            get => _socialNotificationEndTime;
            set
            {
                _socialNotificationEndTime = value;
                ApplySettings(this);
            }
        }

        public bool SocialNotificationEnable
        {
            get => socialNotificationEnable;
            set
            {
                socialNotificationEnable = value;
                ApplySettings(this);
            }
        }

        public int WorldNotificationCountDown
        {
            get => worldNotificationCountDown;
            set
            {
                worldNotificationCountDown = value;
                ApplySettings(this);
            }
        }

        public string WorldNotificationEndTime
        {
            get => _worldNotificationEndTime;
            set
            {
                _worldNotificationEndTime = value;
                ApplySettings(this);
            }
        }

        public bool WorldNotificationEnable
        {
            get => worldNotificationEnable;
            set
            {
                worldNotificationEnable = value;
                ApplySettings(this);
            }
        }

        public bool AvatarNotificationEnable
        {
            get => avatarNotificationEnable;
            set
            {
                avatarNotificationEnable = value;
                ApplySettings(this);
            }
        }

        public int AvatarNotificationCountDown
        {
            get => avatarNotificationCountDown;
            set
            {
                avatarNotificationCountDown = value;
                ApplySettings(this);
            }
        }
        
        public string AvatarNotificationEndTime
        {
            get => _avatarNotificationEndTime;
            set
            {
                _avatarNotificationEndTime = value;
                ApplySettings(this);
            }
        }
        
        public int DisplayNotificationCountDown
        {
            get => displayNotificationCountDown;
            set
            {
                displayNotificationCountDown = value;
                ApplySettings(this);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the icon mode to ALWAYS_ON, turns every toggle on and restores a display time of 15
        /// and an opacity of 0.5. It leaves the countdowns, end times and dropdown type as they
        /// were, and it does not call ApplySettings.
        /// </summary>
        public void Reset()
        {
            notificationIconDisplayMode = NotificationIconDisplayMode.ALWAYS_ON;
            displayNotifications = true;
            timeDisplayNotification = 15f;
            iconOpacityNotification = 0.5f;
            systemNotificationEnable = true;
            avatarNotificationEnable = true;
            socialNotificationEnable = true;
            worldNotificationEnable = true;
            eventNotificationEnable = true;
        }
        
        #endregion
    }
}
