/*
 * Pairs purchase and dispense units with their ratios; the ratios are non-nullable ints that
 * default to 0.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class QuantityUnitsProxy
    {
        public int PurchaseUnitRatio { get; set; }

        public int DispenseUnitRatio { get; set; }

        public string PurchaseUnit { get; set; }

        public string DispenseUnit { get; set; }
    }
}
