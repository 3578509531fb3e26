/*
 * Converts amounts between purchase and system values through two optional ratios, where a null
 * ratio counts as 1.
 */
namespace Eldatix.TorvaNia.Domain.Model.Extensions
{
    public static class CurrencyConversion
    {
        public static decimal ToSystem(decimal? ratioFrom, decimal? ratioTo, decimal purchaseValue)
        {
            // Equal ratios skip the arithmetic; with ratioFrom 2 and ratioTo 3, a value of 10
            // becomes 10 * 3 / 2 = 15.
            return ratioFrom != ratioTo ? purchaseValue * ratioTo.GetValueOrDefault(1) / ratioFrom.GetValueOrDefault(1) : purchaseValue;
        }

        public static decimal ToPurchase(decimal? ratioFrom, decimal? ratioTo, decimal systemValue)
        {
            return ratioFrom != ratioTo ? systemValue * ratioFrom.GetValueOrDefault(1) / ratioTo.GetValueOrDefault(1) : systemValue;
        }
    }
}
