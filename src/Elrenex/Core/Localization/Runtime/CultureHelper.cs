/*
 * Converts between a CultureCodes value and a .NET CultureInfo by using the enum's integer value
 * as a position in a fixed table of culture names. GetCultureInfo reads the table forward, and
 * GetCultureCode searches it by name and casts the position back. Both directions depend on the
 * table matching the enum's declaration order exactly, so inserting or moving a name shifts every
 * later mapping.
 */
using System;
using System.Globalization;

namespace Elrenex.Core.Localization.Runtime
{
    /// <summary>
    /// Maps each CultureCodes value to its culture and back; the names follow the enum's order.
    /// </summary>
    public static class CultureHelper
    {
        /// <summary>
        /// Position is the contract: (CultureCodes)0 is "en-US", (CultureCodes)2 is "en-CA", and so
        /// on down the list.
        /// </summary>
        private static readonly string[] CultureNames =
        {
            "en-US", "en-GB", "en-CA", "en-AU", "en-IN", "en-NZ", "en-ZA", "en-IE", "en-SG", "en-BZ",
            "fr-FR", "fr-CA", "fr-BE", "fr-CH", "fr-LU", "fr-MC",
            "es-ES", "es-MX", "es-AR", "es-CO", "es-CL", "es-PE", "es-VE", "es-UY",
            "de-DE", "de-AT", "de-CH", "de-LU", "de-LI",
            "pt-PT", "pt-BR",
            "zh-CN", "zh-TW", "zh-HK", "zh-SG",
            "ar-SA", "ar-EG", "ar-IQ", "ar-MA", "ar-TN", "ar-AE", "ar-SY", "ar-JO", "ar-LB",
            "ru-RU", "it-IT", "it-CH", "ja-JP", "ko-KR", "nl-NL", "nl-BE", "el-GR", "he-IL", "hi-IN",
            "tr-TR", "th-TH", "nb-NO", "sv-SE", "sv-FI", "da-DK", "fi-FI", "pl-PL", "cs-CZ", "hu-HU",
            "id-ID", "ms-MY", "ro-RO", "bg-BG", "uk-UA", "sk-SK", "hr-HR", "sr-RS", "is-IS", "lv-LV",
            "lt-LT", "et-EE", "sl-SI", "vi-VN", "fa-IR", "fil-PH"
        };

        public static CultureInfo GetCultureInfo(CultureCodes cultureCode)
        {
            // A value outside the table's range throws IndexOutOfRangeException.
            return CultureInfo.GetCultureInfo(CultureNames[(int)cultureCode]);
        }

        public static CultureCodes GetCultureCode(CultureInfo cultureInfo)
        {
            // Comparison ignores case, so a culture named "EN-us" still maps to position 0. A
            // neutral culture such as "en" has no entry and is not matched.
            int index = Array.FindIndex(CultureNames, name => string.Equals(name, cultureInfo.Name, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                throw new ArgumentException("No culture code for culture " + cultureInfo.Name, nameof(cultureInfo));
            return (CultureCodes)index;
        }
    }
}
