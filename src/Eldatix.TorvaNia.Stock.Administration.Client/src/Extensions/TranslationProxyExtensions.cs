/*
 * Picks one translation text from a list of culture-code/text pairs. When the requested culture
 * has no usable entry, it falls back to the entry whose culture code is "Default". A null list, no
 * match, and a matching entry whose Translation is null all give null from Get, which is what
 * triggers the ?? fallback to Default.
 */
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Administration.Client.Proxies;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Administration.Client.Extensions
{
    public static class TranslationProxyExtensions
    {
        public static string GetDefault(this IReadOnlyCollection<TranslationProxy> translations)
        {
            return translations.Get("Default");
        }

        public static string GetCurrentCultureOrDefault(this IReadOnlyCollection<TranslationProxy> translations)
        {
            // The culture code comes from the current thread principal's locale, so the result
            // depends on which principal is set on the calling thread.
            return translations.Get(Thread.CurrentPrincipal.GetLocale()) ?? translations.GetDefault();
        }

        public static string GetLanguageOrDefault(this IReadOnlyCollection<TranslationProxy> translations, string language)
        {
            return translations.Get(language) ?? translations.GetDefault();
        }

        private static string Get(this IReadOnlyCollection<TranslationProxy> translations, string cultureCode)
        {
            if (translations == null)
            {
                return null;
            }

            // The match is an exact, case-sensitive comparison. With duplicate culture codes, the
            // first entry wins.
            return translations.FirstOrDefault(t => t.CultureCode == cultureCode)?.Translation;
        }
    }
}
