/*
 * Configures storage modules for synchronization and chains IsRequired on most scalar members: the
 * default location size, name, parent device reference, order and the first two dimension ranges.
 * Description, Address, IsControlled and the connected module Id pair are registered without it.
 * The three nested values are declared with HasRequiredNestedProperty after their component paths.
 */
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class StorageModuleEntityConfiguration : SynchronizationEntityConfiguration<StorageModule>
    {
        public StorageModuleEntityConfiguration(Domain.Services.Contracts.IDataTransferStorage<StorageModule> service, IEntityValidationService<StorageModule> validator)
            : base(service, validator, typeof(StorageModule).Name)
        {
            HasProperty(x => x.DefaultStockLocationDimension.X).IsRequired();
            HasProperty(x => x.DefaultStockLocationDimension.Y).IsRequired();
            HasProperty(x => x.DefaultStockLocationDimension.Z).IsRequired();
            HasProperty(x => x.Name).IsRequired();
            // The parent device is given as both StorageDeviceId and StorageDeviceInternalId, and
            // both carry IsRequired, whereas the ConnectedModule pair below does not.
            HasProperty(x => x.StorageDeviceId).IsRequired();
            HasProperty(x => x.StorageDeviceInternalId).IsRequired();
            HasProperty(x => x.Description);
            HasProperty(x => x.Address);
            HasProperty(x => x.Order).IsRequired();
            HasProperty(x => x.IsControlled);
            // Unlike a storage device, a module registers only the FirstDimension and
            // SecondDimension ranges and no third range.
            HasProperty(x => x.FirstDimension.From).IsRequired();
            HasProperty(x => x.FirstDimension.To).IsRequired();
            HasProperty(x => x.SecondDimension.From).IsRequired();
            HasProperty(x => x.SecondDimension.To).IsRequired();
            HasProperty(x => x.ConnectedModuleId);
            HasProperty(x => x.ConnectedModuleInternalId);
            HasRequiredNestedProperty(x => x.DefaultStockLocationDimension);
            HasRequiredNestedProperty(x => x.FirstDimension);
            HasRequiredNestedProperty(x => x.SecondDimension);
        }
    }
}
