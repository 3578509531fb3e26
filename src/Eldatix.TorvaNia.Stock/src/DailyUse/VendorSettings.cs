/*
 * Per-vendor settings entity: name and id, whether restocking without an order and overstocking
 * non-quoted items are allowed, whether the vendor is internal, and a currency with two optional
 * CurrencyRation values and an optional position.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class VendorSettings : Entity
    {
        public string Name { get; set; }
        public string VendorId { get; set; }
        public bool IsRestockWithoutOrderAllowed { get; set; }
        public bool AllowOverstockOfNonQuotedItems { get; set; }
        public bool IsInternal { get; set; }
        public string Currency { get; set; }
        public decimal? CurrencyRationFrom { get; set; }
        public decimal? CurrencyRationTo { get; set; }
        public CurrencyPosition? CurrencyPosition { get; set; }
    }
}
