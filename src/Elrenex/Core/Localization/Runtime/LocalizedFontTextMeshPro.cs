/*
 * Switches a TMP_Text's font asset to match the language that was just loaded. Awake loads three
 * fonts from Resources, keyed by two-letter language name. Start subscribes to
 * OnLocalizationLoaded, and each load looks up the culture's two-letter name and assigns the
 * mapped font. A language with no entry keeps the current font, which is the previous language's
 * font.
 */
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;

namespace Elrenex.Core.Localization.Runtime
{
    [RequireComponent(typeof(TMP_Text))]
    public class LocalizedFontTextMeshPro : MonoBehaviour
    {
        private TMP_Text textMeshPro;

        private Dictionary<string, TMP_FontAsset> _fontsByLanguage = new Dictionary<string, TMP_FontAsset>();

        private void Awake()
        {
            textMeshPro = GetComponent<TMP_Text>();
            // Resources.Load returns null for a missing asset, so the font for that language is
            // then never applied.
            _fontsByLanguage.Add("en", Resources.Load<TMP_FontAsset>("Fonts/EnglishFont SDF"));
            _fontsByLanguage.Add("fr", Resources.Load<TMP_FontAsset>("Fonts/FrenchFont SDF"));
            _fontsByLanguage.Add("vi", Resources.Load<TMP_FontAsset>("Fonts/vnFont SDF"));
        }

        private void Start()
        {
            LocalizationManager.Instance.OnLocalizationLoaded += ApplyLocalizationFont ;
        }

        private void OnDestroy()
        {
            if (LocalizationManager.Instance != null)
                LocalizationManager.Instance.OnLocalizationLoaded -= ApplyLocalizationFont;
        }

        public TMP_FontAsset GetFontForCurrentLanguage(CultureInfo cultureInfo)
        {
            var twoLetterISOLanguageName = cultureInfo.TwoLetterISOLanguageName;
            // Only the two-letter name is used, so "fr-FR" and "fr-CA" both map to the "fr" font.
            if (_fontsByLanguage.ContainsKey(twoLetterISOLanguageName) == false)
            {
                return null;
            }

            return _fontsByLanguage[twoLetterISOLanguageName];
        }

        public void ApplyLocalizationFont(CultureInfo cultureInfo)
        {
            // CultureInfo.ToString returns the culture name, which is empty for the invariant
            // culture, so that culture changes nothing.
            var currentLanguageCode = cultureInfo.ToString();

            if (string.IsNullOrEmpty(currentLanguageCode))
            {
                return;
            }

            var fontAsset = GetFontForCurrentLanguage(cultureInfo);
            if (fontAsset != null)
                textMeshPro.font = fontAsset;
        }
    }
}
