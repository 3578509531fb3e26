/*
 * Converts quantities and prices between purchase and dispense units using two optional ratios,
 * each defaulting to 1.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model.Lookups;
namespace Eldatix.TorvaNia.Domain.Model.Extensions
{
    public static class QuantityUnitsExtensions
    {
        public static int FromPurchaseQuantity(this QuantityUnits units, int purchaseQuantity)
        {
            // Integer arithmetic truncates: with DispenseUnitRatio 3 and PurchaseUnitRatio 2, a
            // purchase of 5 gives 15 / 2 = 7; multiplying first loses less than dividing first.
            return purchaseQuantity * units.DispenseUnitRatio.GetValueOrDefault(1) / units.PurchaseUnitRatio.GetValueOrDefault(1);
        }

        public static decimal FromDispenseQuantity(this QuantityUnits units, int dispenseQuantity)
        {
            return (decimal)dispenseQuantity * (units.PurchaseUnitRatio ?? 1) / (units.DispenseUnitRatio ?? 1);
        }

        public static bool IsPurchaseQuantityValid(this QuantityUnits units, int? purchaseQuantity)
        {
            if (purchaseQuantity.HasValue)
            {
                // True when the quantity converts to whole dispense units: with the ratios above,
                // 4 gives 12 % 2 = 0 and is valid, 5 gives 1 and is invalid; null counts as valid.
                var remainder = (purchaseQuantity * units.DispenseUnitRatio.GetValueOrDefault(1)) % units.PurchaseUnitRatio.GetValueOrDefault(1);
                return remainder == 0;
            }

            return true;
        }

        public static decimal DispensePrice(this QuantityUnits units, decimal purchasePrice)
        {
            var value = (purchasePrice * (units.PurchaseUnitRatio ?? 1)) / (units.DispenseUnitRatio ?? 1);
            return value;
        }
    }
}
