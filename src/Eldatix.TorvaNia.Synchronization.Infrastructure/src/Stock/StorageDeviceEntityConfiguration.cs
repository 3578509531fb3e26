/*
 * Configures storage devices for synchronization, registering identity and hardware fields,
 * connection details, capabilities and several nested size or range values. The ranges
 * FirstDimension, SecondDimension, ThirdDimension and TrayDimensions are registered through their
 * From and To paths, and DefaultStockLocationDimension through X, Y and Z. All five nested values
 * are also declared with HasRequiredNestedProperty.
 */
using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    /// <summary>
    /// This file has no using for Eldatix.TorvaNia.Stock, so the entity type is written as
    /// TorvaNia.Stock.StorageDevice, which resolves through the enclosing Eldatix namespace.
    /// </summary>
    public class StorageDeviceEntityConfiguration : SynchronizationEntityConfiguration<TorvaNia.Stock.StorageDevice>
    {
        public StorageDeviceEntityConfiguration(Domain.Services.Contracts.IDataTransferStorage<TorvaNia.Stock.StorageDevice> service, IEntityValidationService<TorvaNia.Stock.StorageDevice> validator)
            : base(service, validator, typeof(TorvaNia.Stock.StorageDevice).Name)
        {
            HasProperty(x => x.DefaultStockLocationDimension.X);
            HasProperty(x => x.DefaultStockLocationDimension.Y);
            HasProperty(x => x.DefaultStockLocationDimension.Z);
            HasProperty(x => x.DeviceId);
            HasProperty(x => x.DeviceInternalId);
            HasProperty(x => x.Name);
            // Status is the only member in this class chained with IsRequired; every other scalar
            // field is registered without it.
            HasProperty(x => x.Status).IsRequired();
            HasProperty(x => x.DeviceType);
            HasProperty(x => x.Manufacturer);
            HasProperty(x => x.CommunicationPort);
            HasProperty(x => x.IPAddress);
            HasProperty(x => x.BoxNumber);
            HasProperty(x => x.CabinetType);
            HasProperty(x => x.SerialNumber);
            HasProperty(x => x.FirstDimension.From);
            HasProperty(x => x.FirstDimension.To);
            HasProperty(x => x.SecondDimension.From);
            HasProperty(x => x.SecondDimension.To);
            HasProperty(x => x.ThirdDimension.From);
            HasProperty(x => x.ThirdDimension.To);
            HasProperty(x => x.Capabilities);
            HasRequiredNestedProperty(x => x.FirstDimension);
            HasRequiredNestedProperty(x => x.SecondDimension);
            HasRequiredNestedProperty(x => x.ThirdDimension);
            HasRequiredNestedProperty(x => x.DefaultStockLocationDimension);
            HasRequiredNestedProperty(x => x.TrayDimensions);
            HasProperty(x => x.OpeningAddress);
            // TrayDimensions gets its From and To paths after its nested declaration, unlike the
            // other three ranges, which are registered above their declarations.
            HasProperty(x => x.TrayDimensions.From);
            HasProperty(x => x.TrayDimensions.To);
            HasProperty(x => x.TrayGridSize);
        }
    }
}
