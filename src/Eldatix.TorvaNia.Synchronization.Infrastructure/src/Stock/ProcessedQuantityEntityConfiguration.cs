using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    /// <summary>
    /// A configuration class for the ItemActionQuantity entity. The purpose of this class is to allow filtration
    /// and parsing of data based on its version number and name.
    /// </summary>
    public class ProcessedQuantityEntityConfiguration : SynchronizationEntityConfiguration<ItemActionQuantity>
    {
        /// <inheritdoc />
        public ProcessedQuantityEntityConfiguration(IDataTransferStorage<ItemActionQuantity> service)
            : base(service, new EmptyValidationService<ItemActionQuantity>(), typeof(ItemActionQuantity).Name)
        {
            // The base receives the name "ItemActionQuantity", not this class's name, so peers see
            // these records under that entity name. None of the ten fields is version gated.
            this.HasProperty(x => x.AvailableQuantity);
            this.HasProperty(x => x.RestockedQuantity);
            this.HasProperty(x => x.ReceivedQuantity);
            this.HasProperty(x => x.NotReceivedQuantity);
            this.HasProperty(x => x.ItemActionId);
            this.HasProperty(x => x.SerialNumber);
            this.HasProperty(x => x.LinkedEntityVersion);
            this.HasProperty(x => x.TotalQuantity);
            this.HasProperty(x => x.TotalPrice);
            this.HasProperty(x => x.PurchaseTotalPrice);
        }
    }
}
