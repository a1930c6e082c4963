using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;

namespace Elrenex.Core.Localization.Runtime
{
    /// <summary>
    /// Shows the localized text for LocalizationKey, by default the text typed into the component
    /// in the editor.
    /// </summary>
    [RequireComponent(typeof(TMP_Text))]
    public class LocalizedTextMeshPro : MonoBehaviour
    {
        /// <summary>
        /// Key to fetch the localized text.
        /// </summary>
        [Tooltip("The localization key to use for this TextMeshPro component.")]
        public string LocalizationKey
        {
            get { return _localizationKey; }
            set
            {
                _localizationKey = value;
            }
        }
        
        
        [Tooltip(
            "Check if you want to specify a custom localization key. If unchecked, the TextMeshPro's current text will be used as the key.")]
        public bool UseCustomKey;
        
        /// <summary>
        /// Always passed as a single format argument, so only {0} can be filled; an empty string
        /// still counts as one argument.
        /// </summary>
        public string LocalizationArgs = "";
        
        // Reference to the TextMeshPro component that needs to be localized
        private TMP_Text textMeshPro;
        private string originalText;
        
        private string _localizationKey = "";
        private CultureInfo _currentCulture;
        
        private void Awake()
        {
            // Fetch the TMP text component on this GameObject.
            textMeshPro = gameObject.GetComponent<TMP_Text>();

            if (!UseCustomKey)
            {
                // The editor text is read in Awake, before any localization replaces it.
                originalText = textMeshPro.text;
                LocalizationKey = originalText;
            }
        }
        
        private void Start()
        {
            // Subscribe to the event when the localization files are loaded
            LocalizationManager.Instance.OnLocalizationLoaded += ApplyLocalization;
            // TEXT_CHANGED_EVENT fires for every TMP text in the scene, and SetText here fires it
            // again; Start runs once before any language is loaded, showing the fallback text.
            TMPro_EventManager.TEXT_CHANGED_EVENT.Add(OnTextChanged);
            ApplyLocalization(_currentCulture);
        }

        private void OnTextChanged(UnityEngine.Object obj)
        {
            // Reapply the localization whenever TextMeshPro text changes
            ApplyLocalization(_currentCulture);
        }

        private void OnDestroy()
        {
            // Unsubscribe from the event to avoid memory leaks or errors
            TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(OnTextChanged);
            LocalizationManager.Instance.OnLocalizationLoaded -= ApplyLocalization ;
        }
        
        
        // This method is called when the localization files are loaded
        public void ApplyLocalization(CultureInfo cultureInfo)
        {
            // An empty key, such as an empty editor text, leaves the text unchanged.
            if(string.IsNullOrEmpty(LocalizationKey)){
                return;
            }
            // Get the localized text using the key and update the TextMeshPro component
            var localizationArg = new object[] { LocalizationArgs }; 
            var localizedText = LocalizationManager.Instance.GetLocalizedText(LocalizationKey, localizationArg);
            textMeshPro.SetText(localizedText);
        }
    }
}
