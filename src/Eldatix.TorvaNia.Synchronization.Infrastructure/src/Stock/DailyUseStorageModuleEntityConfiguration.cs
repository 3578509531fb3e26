/*
 * Lists the DailyUseStorageModule members that take part in synchronization, including the From/To
 * ranges of FirstDimension and SecondDimension and the X, Y, Z of DefaultStockLocationDimension;
 * each of these nested objects is also declared through HasRequiredNestedProperty.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class DailyUseStorageModuleEntityConfiguration : SynchronizationEntityConfiguration<DailyUseStorageModule>
    {
        /// <summary>
        /// The storage service is injected, validation is a new EmptyValidationService, and the
        /// base name resolves to "DailyUseStorageModule".
        /// </summary>
        public DailyUseStorageModuleEntityConfiguration(IDataTransferStorage<DailyUseStorageModule> service)
            : base(service, new EmptyValidationService<DailyUseStorageModule>(), typeof(DailyUseStorageModule).Name)
        {
            HasProperty(x => x.Name);
            HasProperty(x => x.Description);
            HasProperty(x => x.Address);
            // Order is the only property in these configurations chained with IsRequired().
            HasProperty(x => x.Order).IsRequired();

            // FirstDimension and SecondDimension each add From and To; the nested objects
            // themselves are declared at the end of the constructor.
            HasProperty(x => x.FirstDimension.From);
            HasProperty(x => x.FirstDimension.To);

            HasProperty(x => x.SecondDimension.From);
            HasProperty(x => x.SecondDimension.To);

            HasProperty(x => x.DefaultStockLocationDimension.X);
            HasProperty(x => x.DefaultStockLocationDimension.Y);
            HasProperty(x => x.DefaultStockLocationDimension.Z);
            HasProperty(x => x.StorageDeviceId);
            HasProperty(x => x.ConnectedModuleId);
            HasProperty(x => x.IsControlled);

            HasRequiredNestedProperty(x => x.DefaultStockLocationDimension);
            HasRequiredNestedProperty(x => x.FirstDimension);
            HasRequiredNestedProperty(x => x.SecondDimension);
        }
    }
}
