/*
 * Lists the DailyUseItemActionList members that take part in synchronization, using the same
 * constructor pattern as the item action configuration, with an empty validation service.
 */
using System;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class DailyUseItemActionListEntityConfiguration : SynchronizationEntityConfiguration<DailyUseItemActionList>
    {
        /// <summary>
        /// The base gets "DailyUseItemActionList" from typeof(DailyUseItemActionList).Name, so
        /// renaming the class also changes that string.
        /// </summary>
        public DailyUseItemActionListEntityConfiguration(IDataTransferStorage<DailyUseItemActionList> service)
            : base(service, new EmptyValidationService<DailyUseItemActionList>(), typeof(DailyUseItemActionList).Name)
        {
            // ItemActionListId is also listed on DailyUseItemAction.
            HasProperty(x => x.ItemActionListId);
            HasProperty(x => x.Type);
            HasProperty(x => x.IsActive);
            HasProperty(x => x.VendorId);
            HasProperty(x => x.VendorName);
            HasProperty(x => x.DeviceId);
            HasProperty(x => x.DeviceName);
            HasProperty(x => x.StockId);
            HasProperty(x => x.StockName);
            HasProperty(x => x.Reference);
        }
    }
}
