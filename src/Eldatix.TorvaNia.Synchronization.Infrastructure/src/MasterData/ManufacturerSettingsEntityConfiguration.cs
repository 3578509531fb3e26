/*
 * Registers the Name and ManufacturerId properties of ManufacturerSettings for synchronization. It
 * passes the injected storage and validator to the base class along with the type's simple name.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.MasterData
{
    public class ManufacturerSettingsEntityConfiguration : SynchronizationEntityConfiguration<ManufacturerSettings>
    {
        public ManufacturerSettingsEntityConfiguration(IDataTransferStorage<ManufacturerSettings> service, IEntityValidationService<ManufacturerSettings> validator) : base(service, validator, typeof(ManufacturerSettings).Name)
        {
            // Neither property is marked required.
            HasProperty(x => x.Name);
            HasProperty(x => x.ManufacturerId);
        }
    }
}
