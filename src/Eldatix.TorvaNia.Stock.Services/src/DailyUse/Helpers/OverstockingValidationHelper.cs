/*
 * Allows overstocking for quoted items, and for other items only when vendor settings exist and
 * permit overstock of non-quoted items.
 */
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers
{
    internal class OverstockingValidationHelper
    {
        public static bool IsOverstockingAllowed(Item item, VendorSettings vendorSettings)
        {
            return item.IsQuoted || (vendorSettings?.AllowOverstockOfNonQuotedItems ?? false);
        }
    }
}
