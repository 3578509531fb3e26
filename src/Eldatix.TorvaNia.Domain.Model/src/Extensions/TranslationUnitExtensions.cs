using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Domain.Model.Extensions
{
    public static class TranslationUnitExtensions
    {
        /// <summary>
        /// Culture codes must match exactly, case included. With neither a match nor a Default
        /// entry, the result is null.
        /// </summary>
        public static string GetLanguageOrDefault(this IEnumerable<TranslationUnit> translationUnits, string cultureCode)
        {
            // if parameter is null return null value
            // if not requested language (cultureCode) exists, but the default language does, return default language
            return (translationUnits?.FirstOrDefault(x => x.CultureCode == cultureCode) ?? translationUnits?.FirstOrDefault(x => x.CultureCode == "Default"))?.Translation;
        }
    }
}
