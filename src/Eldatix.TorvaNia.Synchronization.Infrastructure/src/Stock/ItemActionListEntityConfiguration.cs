/*
 * Registers the ItemActionList members that synchronize. The base receives storage, validator and
 * the name "ItemActionList". HasProperty then adds the display names and matching ids for vendor,
 * stock and device, plus the list's type, active flag, own id and reference.
 */
using System;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class ItemActionListEntityConfiguration : SynchronizationEntityConfiguration<ItemActionList>
    {
        public ItemActionListEntityConfiguration(IDataTransferStorage<ItemActionList> service,
                                                 IEntityValidationService<ItemActionList> validator)
            : base(service, validator, typeof(ItemActionList).Name)
        {
            // Vendor, stock and device are each registered twice, once by name here and once by id
            // in the lines after, so both members are covered.
            HasProperty((Expression<Func<ItemActionList, object>>)(x => x.VendorName));
            HasProperty((Expression<Func<ItemActionList, object>>)(x => x.StockName));
            HasProperty((Expression<Func<ItemActionList, object>>)(x => x.DeviceName));
            HasProperty((Expression<Func<ItemActionList, object>>)(x => x.VendorId));
            HasProperty((Expression<Func<ItemActionList, object>>)(x => x.StockId));
            HasProperty((Expression<Func<ItemActionList, object>>)(x => x.DeviceId));
            HasProperty((Expression<Func<ItemActionList, object>>)(x => x.Type));
            HasProperty((Expression<Func<ItemActionList, object>>)(x => x.IsActive));
            // No internal-id counterpart is registered for ItemActionListId or the other ids here.
            // ItemAction, by contrast, pairs ItemActionListId with ItemActionListInternalId.
            HasProperty((Expression<Func<ItemActionList, object>>)(x => x.ItemActionListId));
            HasProperty((Expression<Func<ItemActionList, object>>)(x => x.Reference));
        }
    }
}
