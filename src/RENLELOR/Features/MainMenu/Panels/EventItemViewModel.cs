using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Elrenex.Core.Ioc;
using Elrenex.Service.Interaction;
using UnityEngine;
using UnityWeld.Binding;

namespace RENLELOR.Features.MainMenu.Panels
{
    /// <summary>
    /// Exposes bindable properties to the UI through UnityWeld and INotifyPropertyChanged.
    /// </summary>
    [Injectable(Scope.CLIENT_ROOT)]
    [Binding]
    public class EventItemViewModel : MonoBehaviour, INotifyPropertyChanged
    {
        /// <summary>
        /// PropertyChanged event implementation
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event for the current component
        /// </summary>
        /// <param name="propertyName">The property that is changed</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        /// <summary>
        /// Helper method to Set field and raise PropertyChanged event if the value has changed
        /// </summary>
        /// <typeparam name="T">Type of the field to be set</typeparam>
        /// <param name="field">Reference to the field to be set</param>
        /// <param name="value">The value to set the field to</param>
        /// <param name="propertyName">The property name</param>
        /// <returns>True if the value changed, False if no value change occurred</returns>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses the type's default comparer, so an equal value raises no event and the binding
            // is not refreshed.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            
            return true;
        }

    }
}
