/*
 * Lists supported culture codes and converts between culture codes and two-letter ISO language
 * codes. SupportedLanguages puts the Default entry ahead of the culture list. Both conversion
 * tables are built from it once, at type initialisation, and look up keys without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Eldatix.TorvaNia.Domain.Model
{
    public static class Language
    {
        public const string English = "en-US";
        public const string DefaultLanguage = "Default";

        public static readonly string[] SupportedLanguagesNoDefault = new[]
        {
            English,
            "ru-RU",
            "cs-CZ",
            "de-DE",
            "zh-CHS",
            "zh-CHT",
            "fr-FR",
            "it-IT",
            "ko-KR",
            "nn-NO",
            "pl-PL",
            "sl-SI",
            "es-ES",
            "sv-SE",
            "tr-TR",
            "hu-HU",
            "fi-FI",
            "da-DK",
            "pt-PT",
            "ja-JP"
        };

        public static readonly string[] SupportedLanguages = new[] { DefaultLanguage }.Concat(SupportedLanguagesNoDefault).ToArray();

        /// <summary>
        /// Maps the lower-cased two-letter code of each culture to its culture code, e.g. "de" to
        /// "de-DE". zh-CHT is left out because its two-letter code is the same as zh-CHS's, and
        /// ToDictionary throws on a duplicate key.
        /// </summary>
        private static readonly IDictionary<string, string> IsoToNameConversionTable = 
            SupportedLanguages
                .Except(new[] { DefaultLanguage, "zh-CHT"})
                .ToDictionary(x => new CultureInfo(x).TwoLetterISOLanguageName.ToLower(), x => x, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Inverts the table above, so each culture code maps back to its two-letter code, e.g.
        /// "de-DE" to "de". Neither table has an entry for Default or zh-CHT.
        /// </summary>
        private static readonly IDictionary<string, string> LanguageConversionTable =
            IsoToNameConversionTable
                .ToDictionary(x => x.Value, x => x.Key, StringComparer.OrdinalIgnoreCase);

        public static string GetTwoLetterISOCode(string cultureCode)
        {
            // An unknown code returns null instead of throwing. A null argument still throws,
            // because ContainsKey rejects null keys.
            if (!LanguageConversionTable.ContainsKey(cultureCode))
            {
                return null;
            }

            return LanguageConversionTable[cultureCode];
        }

        /// <summary>
        /// Lookup ignores case, so "DE" and "de" both give "de-DE". Unknown codes return null.
        /// </summary>
        public static string GetCultureCode(string twoLetterISOCode)
        {
            if (!IsoToNameConversionTable.ContainsKey(twoLetterISOCode))
            {
                return null;
            }

            return IsoToNameConversionTable[twoLetterISOCode];
        }
    }
}
