/*
 * Lists the DailyUseStockLocation members that take part in synchronization, including the parts
 * of three nested objects (Dimension, Scale and Offset), and also declares those objects through
 * HasRequiredNestedProperty.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class DailyUseStockLocationEntityConfiguration : SynchronizationEntityConfiguration<DailyUseStockLocation>
    {
        /// <summary>
        /// Follows the same constructor pattern as the other configurations, with an
        /// EmptyValidationService and the base name "DailyUseStockLocation".
        /// </summary>
        public DailyUseStockLocationEntityConfiguration(IDataTransferStorage<DailyUseStockLocation> service) : base(service, new EmptyValidationService<DailyUseStockLocation>(), typeof(DailyUseStockLocation).Name)
        {
            HasProperty(x => x.HandlingRecycle);
            // Dimension is listed with X, Y and Z, while Scale and Offset further down are listed
            // with X and Y only.
            HasProperty(x => x.Dimension.X);
            HasProperty(x => x.Dimension.Y);
            HasProperty(x => x.Dimension.Z);
            HasProperty(x => x.Name);
            HasProperty(x => x.X);
            HasProperty(x => x.Y);
            HasProperty(x => x.Z);
            HasProperty(x => x.StorageDeviceId);

            HasProperty(x => x.StorageModuleId);

            // All three nested objects whose parts are listed in this constructor are also passed
            // here to HasRequiredNestedProperty.
            HasRequiredNestedProperty(x => x.Dimension);
            HasRequiredNestedProperty(x => x.Scale);
            HasRequiredNestedProperty(x => x.Offset);

            HasProperty(x => x.Status);
            HasProperty(x => x.IsThrough);
            HasProperty(x => x.CreationType);

            HasProperty(x => x.Scale.X);
            HasProperty(x => x.Scale.Y);
            HasProperty(x => x.Offset.X);
            HasProperty(x => x.Offset.Y);
        }
    }
}
