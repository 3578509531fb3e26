using System;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Tracking;
using Eldatix.TorvaNia.Security;
using System.Threading;

namespace Eldatix.TorvaNia.Purchase.Extensions
{
    /// <summary>
    /// Picks a purchase order item description from its translations by culture code, falling back
    /// to "Default".
    /// </summary>
    public static class OrderItemExtensions
    {
        /// <summary>
        /// Gets the default translated item description.
        /// </summary>
        /// <param name="orderItem">The order item.</param>
        /// <returns></returns>
        public static String GetDefaultDescription(this PurchaseOrderItem orderItem)
        {

            return orderItem?.GetDescription("Default");
        }

        /// <summary>
        /// Gets the item description using the current principal's culture or a default description.
        /// </summary>
        /// <param name="orderItem">The order item.</param>
        /// <returns></returns>
        public static String GetCurrentCultureDescriptionOrDefault(this PurchaseOrderItem orderItem)
        {
            // Uses the principal's locale, and on no match or null text uses Default. A null item
            // gives null.
            return orderItem?.GetDescription(Thread.CurrentPrincipal.GetLocale()) ?? orderItem?.GetDefaultDescription();
        }

        /// <summary>
        /// Gets the description using the provided language culture code or a default description.
        /// </summary>
        /// <param name="orderItem">The order item.</param>
        /// <param name="language">The language culture code.</param>
        /// <returns></returns>
        public static string GetLanguageDescriptionOrDefault(this PurchaseOrderItem orderItem, string language)
        {
            // An unmatched language falls back to the Default entry.
            return orderItem?.GetDescription(language) ?? orderItem?.GetDefaultDescription();
        }

        /// <summary>
        /// First exact, case-sensitive culture match wins. Null Translations gives null, but every
        /// translation needs a TranslationEntry or this throws.
        /// </summary>
        private static String GetDescription(this PurchaseOrderItem orderItem, String cultureCode)
        {
            return orderItem?.Translations?
                .FirstOrDefault(t => t.TranslationEntry.CultureCode == cultureCode)?
                .TranslationEntry.Translation;
        }
    }
}
