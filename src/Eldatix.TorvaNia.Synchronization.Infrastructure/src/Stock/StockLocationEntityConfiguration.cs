/*
 * Configures stock locations for synchronization. Scalar fields such as the name, coordinates,
 * status and the storage device and module references are registered next to three nested values:
 * Dimension, Scale and Offset. Each nested value is declared with HasRequiredNestedProperty, and
 * its components are registered as dotted paths.
 */
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class StockLocationEntityConfiguration : SynchronizationEntityConfiguration<StockLocation>
    {
        public StockLocationEntityConfiguration(Domain.Services.Contracts.IDataTransferStorage<StockLocation> service, IEntityValidationService<StockLocation> validator)
            : base(service, validator, typeof(StockLocation).Name)
        {
            HasProperty(x => x.HandlingRecycle);
            // Dimension has three components (X, Y, Z), whereas Scale and Offset further down
            // register only X and Y.
            HasProperty(x => x.Dimension.X);
            HasProperty(x => x.Dimension.Y);
            HasProperty(x => x.Dimension.Z);
            HasProperty(x => x.Name);
            HasProperty(x => x.X);
            HasProperty(x => x.Y);
            HasProperty(x => x.Z);
            HasProperty(x => x.StorageDeviceId);
            HasProperty(x => x.StorageDeviceInternalId);
            HasProperty(x => x.StorageModuleId);
            HasProperty(x => x.StorageModuleInternalId);
            // Dimension's component paths are registered before this call, while those of Scale
            // and Offset follow it, so both orders of the two kinds of call occur in this
            // constructor.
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
