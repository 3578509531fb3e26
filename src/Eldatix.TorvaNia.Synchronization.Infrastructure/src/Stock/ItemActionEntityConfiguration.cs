/*
 * Registers the DailyUse ItemAction members that take part in synchronization. The constructor
 * first forwards storage, validator and the name "ItemAction" to the
 * SynchronizationEntityConfiguration base. It then adds paths for the owning list, quantities,
 * rule and line data, prices, item and device links, the nested Units values and the requested
 * delivery date.
 */
using System;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class ItemActionEntityConfiguration : SynchronizationEntityConfiguration<ItemAction>
    {
        public ItemActionEntityConfiguration(IDataTransferStorage<ItemAction> service,
                                             IEntityValidationService<ItemAction> validator)
            : base(service, validator, typeof(ItemAction).Name)
        {
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.ItemActionListId));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.ItemActionListInternalId));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.TotalQuantity));
#pragma warning disable 612
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.AvailableQuantity));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.RestockedQuantity));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.ReceivedQuantity));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.NotReceivedQuantity));
#pragma warning restore 612
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.Rule));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.LineReference));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.LineNumber));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.TotalPrice));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.PurchaseTotalPrice));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.PurchaseTotalGrossPrice));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.ItemId));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.DeviceId));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.DeviceName));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.SerialNumber));
            // The four Units paths reach through the nested Units object. As expression trees they
            // are not evaluated here, so a null Units does not fail during construction.
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.Units.DispenseUnit));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.Units.DispenseUnitRatio));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.Units.PurchaseUnit));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.Units.PurchaseUnitRatio));
            HasProperty((Expression<Func<ItemAction, object>>)(x => x.RequestedDeliveryDate));
        }
    }
}
