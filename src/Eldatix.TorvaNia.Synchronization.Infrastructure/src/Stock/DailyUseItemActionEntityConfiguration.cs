/*
 * Lists which DailyUseItemAction members take part in synchronization by handing a storage
 * service, a validator and a name to the SynchronizationEntityConfiguration base.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class DailyUseItemActionEntityConfiguration : SynchronizationEntityConfiguration<DailyUseItemAction>
    {
        /// <summary>
        /// The storage service is injected, but the validator is always a new
        /// EmptyValidationService. The name given to the base comes from
        /// typeof(DailyUseItemAction).Name, which is "DailyUseItemAction".
        /// </summary>
        public DailyUseItemActionEntityConfiguration(IDataTransferStorage<DailyUseItemAction> service)
            : base(service, new EmptyValidationService<DailyUseItemAction>(), typeof(DailyUseItemAction).Name)
        {
            // Each HasProperty call picks one member through a lambda; none of them here is
            // chained with a version or required marker.
            HasProperty(x => x.ItemActionListId);
            HasProperty(x => x.ItemId);
            HasProperty(x => x.DeviceId);
            HasProperty(x => x.DeviceName);
            HasProperty(x => x.SerialNumber);
            HasProperty(x => x.TotalPrice);
            HasProperty(x => x.PurchaseTotalPrice);
            HasProperty(x => x.TotalQuantity);
            HasProperty(x => x.AvailableQuantity);
            HasProperty(x => x.ReceivedQuantity);
            HasProperty(x => x.NotReceivedQuantity);
            HasProperty(x => x.RestockedQuantity);
            HasProperty(x => x.Rule);
        }
    }
}
