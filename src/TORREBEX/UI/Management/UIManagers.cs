using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TORREBEX.UI.Components;
using UnityEngine;

namespace TORREBEX.UI.Management
{
    /// <summary>
    /// How to show a screen: data handed to it and its scale.
    /// </summary>
    public class ScreenConfig
    {
        public object Data { get; private set; }
        public Vector3? Scale { get; private set; }

        public Builder GetBuilder()
        {
            return new Builder(this);
        }

        public class Builder
        {
            private readonly ScreenConfig _config;

            public Builder(ScreenConfig config)
            {
                _config = config;
            }

            public Builder WithData(object data)
            {
                _config.Data = data;
                return this;
            }

            public Builder WithScale(Vector3 scale)
            {
                _config.Scale = scale;
                return this;
            }

            public ScreenConfig Build()
            {
                return _config;
            }
        }
    }

    /// <summary>
    /// The screens under this object: Show activates one (creating it the first time), Hide
    /// deactivates it.
    /// </summary>
    public class ScreenManager : MonoBehaviour
    {
        /// <summary>With hideOthers, every other screen is hidden first.</summary>
        public Task<T> Show<T>(bool hideOthers = false, ScreenConfig config = null) where T : UIScreen
        {
            if (hideOthers)
            {
                foreach (var other in GetComponentsInChildren<UIScreen>().Where(s => !(s is T)))
                    other.gameObject.SetActive(false);
            }

            var screen = GetScreen<T>();
            if (screen == null)
            {
                screen = new GameObject(typeof(T).Name).AddComponent<T>();
                screen.transform.SetParent(transform, false);
            }

            screen.Apply(config);
            screen.gameObject.SetActive(true);
            return Task.FromResult(screen);
        }

        public Task Hide<T>() where T : UIScreen
        {
            var screen = GetScreen<T>();
            if (screen != null)
                screen.gameObject.SetActive(false);
            return Task.CompletedTask;
        }

        public T GetScreen<T>() where T : UIScreen
        {
            return GetComponentInChildren<T>(true);
        }
    }

    /// <summary>
    /// The windows (screen areas) under this object; a missing one is created.
    /// </summary>
    public class WindowManager : MonoBehaviour
    {
        public T GetWindow<T>() where T : Component
        {
            var window = GetComponentInChildren<T>(true);
            if (window == null)
            {
                window = new GameObject(typeof(T).Name).AddComponent<T>();
                window.transform.SetParent(transform, false);
            }

            return window;
        }
    }

    /// <summary>
    /// The popups: Show activates one under the given parent (reusing a shown-before or placed
    /// instance unless allowMultiple), Hide deactivates every open one of the type.
    /// </summary>
    public class PopupManager : MonoBehaviour
    {
        private readonly List<UIPopup> _popups = new List<UIPopup>();

        public Task<T> Show<T>(Transform parent = null, bool hideOthers = false, PopupConfig config = null, bool allowMultiple = false) where T : UIPopup
        {
            _popups.RemoveAll(p => p == null);
            if (hideOthers)
            {
                foreach (var other in _popups.Where(p => !(p is T)))
                    other.gameObject.SetActive(false);
            }

            var popup = allowMultiple ? null : _popups.OfType<T>().FirstOrDefault();
            if (popup == null)
            {
                // one placed under the manager (a popup prefab's instance) is taken before a new one is made
                popup = (allowMultiple ? null : GetComponentsInChildren<T>(true).FirstOrDefault(p => p.GetType() == typeof(T)))
                        ?? new GameObject(typeof(T).Name).AddComponent<T>();
                popup.Attach(this);
                _popups.Add(popup);
            }

            popup.transform.SetParent(parent != null ? parent : transform, false);
            popup.ApplyConfig(config);
            popup.gameObject.SetActive(true);
            return Task.FromResult(popup);
        }

        public Task Hide<T>() where T : UIPopup
        {
            foreach (var popup in _popups.OfType<T>().Where(p => p != null))
                popup.gameObject.SetActive(false);
            return Task.CompletedTask;
        }
    }
}
