/*
 * Wraps a serialized value and, when it changes, raises OnChanged with the new value first and the
 * old value second.
 */
using System;
using UnityEngine;

namespace Elrenex.Core.Component
{
    [Serializable]
    public class ObservableProperty<TType>
    {
        [SerializeField] private TType _value;
        public TType Value
        {
            get { return _value; }
            set
            {
                if (Equals(_value, value))
                {
                    return;
                }

                // Fires before the store, so handlers that read Value still get the old value.
                OnChanged?.Invoke(value, _value);
                _value = value;
            }
        }

        public event Action<TType, TType> OnChanged;
    }
}
