/*
 * Configures VendorSettings for synchronization with the vendor's name and id, three further
 * settings and four currency properties. None of them is marked required or versioned.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.MasterData
{
    public class VendorSettingsEntityConfiguration : SynchronizationEntityConfiguration<VendorSettings>
    {
        public VendorSettingsEntityConfiguration(IDataTransferStorage<VendorSettings> service, IEntityValidationService<VendorSettings> validator) : base(service, validator, typeof(VendorSettings).Name)
        {
            HasProperty(x => x.Name);
            HasProperty(x => x.VendorId);
            HasProperty(x => x.IsRestockWithoutOrderAllowed);
            HasProperty(x => x.AllowOverstockOfNonQuotedItems);
            HasProperty(x => x.IsInternal);
            // The Currency and CurrencyPosition pair also appears in
            // StockSettingsViewEntityConfiguration, which registers no ratio properties.
            HasProperty(x => x.Currency);
            // CurrencyRationFrom and CurrencyRationTo are registered as two separate properties.
            HasProperty(x => x.CurrencyRationFrom);
            HasProperty(x => x.CurrencyRationTo);
            HasProperty(x => x.CurrencyPosition);
        }
    }
}
