using Eldatix.TorvaNia.Security;
using System;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.Purchase.Extensions
{
    /// <summary>
    /// Picks a consignment item description from its translations by culture code, falling back to
    /// the entry stored under "Default".
    /// </summary>
    public static class ConsignmentInvoiceItemExtension
    {
        /// <summary>
        /// Gets the default translated item description.
        /// </summary>
        /// <param name="consignmentItem">The order item.</param>
        /// <returns></returns>
        public static String GetDefaultDescription(this ConsignmentInvoiceItem consignmentItem)
        {

            return consignmentItem?.GetDescription("Default");
        }

        /// <summary>
        /// Gets the item description using the current principal's culture or a default description.
        /// </summary>
        /// <param name="consignmentItem">The consignment item.</param>
        /// <returns></returns>
        public static String GetCurrentCultureDescriptionOrDefault(this ConsignmentInvoiceItem consignmentItem)
        {
            // Falls back when the locale has no match or its text is null. A null item gives null.
            return consignmentItem?.GetDescription(Thread.CurrentPrincipal.GetLocale()) ?? consignmentItem?.GetDefaultDescription();
        }

        /// <summary>
        /// Gets the description using the provided language culture code or a default description.
        /// </summary>
        /// <param name="consignmentItem">The consignment item.</param>
        /// <param name="language">The language culture code.</param>
        /// <returns></returns>
        public static string GetLanguageDescriptionOrDefault(this ConsignmentInvoiceItem consignmentItem, string language)
        {
            // An unmatched language falls back to the Default entry.
            return consignmentItem?.GetDescription(language) ?? consignmentItem?.GetDefaultDescription();
        }

        /// <summary>
        /// Takes the first exact, case-sensitive culture match, so "de-DE" does not match "de".
        /// Null Translations gives null, but a translation with a null TranslationEntry throws.
        /// </summary>
        private static String GetDescription(this ConsignmentInvoiceItem consignmentItem, String cultureCode)
        {
            return consignmentItem?.Translations?
                .FirstOrDefault(t => t.TranslationEntry.CultureCode == cultureCode)?
                .TranslationEntry.Translation;
        }
    }
}
