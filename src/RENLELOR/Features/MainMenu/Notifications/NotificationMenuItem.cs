/*
 * Acts as a notification-menu toggle whose category comes from its GameObject name, and passes
 * each toggle change along with that category to registered callbacks. Awake parses the name
 * case-insensitively into NotificationType, falling back to NONE, and fetches the Toggle.
 * RegisterListener wraps each callback in a UnityAction and keeps the wrapper, so
 * UnRegisterListener can remove that exact listener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RENLELOR.Features.MainMenu.Notifications
{
    public class NotificationMenuItem : MonoBehaviour
    {
        public enum NotificationType
        {
            ALL_TYPES,
            WORLD,
            AVATAR,
            SOCIAL,
            EVENT,
            SYSTEM,
            NONE = 99
        }

        public NotificationType Type;
        public Toggle Toggle;

        private readonly Dictionary<Action<bool, NotificationType>, UnityAction<bool>> _registeredListeners =
            new Dictionary<Action<bool, NotificationType>, UnityAction<bool>>();
        
        void Awake()
        {
            var name = gameObject.name;
            
            if (Enum.TryParse(name, true, out NotificationType parsedType))
            {
                Type = parsedType;
            }
            else
            {
                Type = NotificationType.NONE;
                Debug.LogWarning($"can't parse '{name}' to NotificationType. set default NotificationType.None");
            }
 
            Toggle = gameObject.GetComponent<Toggle>();
        }
        
        public void RegisterListener(Action<bool, NotificationType> cb)
        {
            // The wrapper reads Type when it fires, so a toggle named "Social" reports SOCIAL.
            // Registering the same callback twice adds two listeners but keeps only the latest
            // wrapper, so one unregister removes only one of them.
            UnityAction<bool> listener = (isOn) =>
             {
                 cb?.Invoke(isOn, Type);
             };
            if (cb != null)
            {
                _registeredListeners[cb] = listener;
            }
            Toggle.onValueChanged.AddListener(listener);
        }
        
        public void UnRegisterListener(Action<bool, NotificationType> cb)
        {
            if (cb == null || !_registeredListeners.TryGetValue(cb, out var listener))
            {
                return;
            }
            _registeredListeners.Remove(cb);
            Toggle.onValueChanged.RemoveListener(listener);
        }
    }
}
