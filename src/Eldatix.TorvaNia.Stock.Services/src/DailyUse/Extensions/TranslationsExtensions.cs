/*
 * Turns a collection of item translations into an array of TranslationUnit, copying each entry's
 * culture code and text.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;

// ReSharper disable once CheckNamespace
namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions
{
    public static class TranslationsExtensions
    {
        public static TranslationUnit[]
            GetTranslationUnits(this ICollection<ItemTranslation> itemTranslation)
        {
            // Null or empty input returns an empty array, so callers never receive null.
            if (null == itemTranslation || itemTranslation.Count == 0)
            {
                return new TranslationUnit[0];
            }

            return itemTranslation.Select(x => new TranslationUnit
            {
                CultureCode = x.TranslationEntry.CultureCode,
                Translation = x.TranslationEntry.Translation
            }).ToArray();
        }
    }
}
