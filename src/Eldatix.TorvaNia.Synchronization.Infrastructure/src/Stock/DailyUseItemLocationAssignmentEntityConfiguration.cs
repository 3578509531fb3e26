/*
 * Lists the DailyUseItemLocationAssignment members that take part in synchronization; System is
 * imported for the Version type used on the last property.
 */
using System;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class DailyUseItemLocationAssignmentEntityConfiguration : SynchronizationEntityConfiguration<DailyUseItemLocationAssignment>
    {
        /// <summary>
        /// The storage service is injected, the validator is always a new EmptyValidationService,
        /// and the base name is "DailyUseItemLocationAssignment".
        /// </summary>
        public DailyUseItemLocationAssignmentEntityConfiguration(IDataTransferStorage<DailyUseItemLocationAssignment> service)
            : base(service, new EmptyValidationService<DailyUseItemLocationAssignment>(), typeof(DailyUseItemLocationAssignment).Name)
        {
            HasProperty(x => x.Quantity);
            HasProperty(x => x.MaxQuantity);
            HasProperty(x => x.Rule);
            HasProperty(x => x.ItemId);
            HasProperty(x => x.LocationId);
            HasProperty(x => x.LastInventory);
            HasProperty(x => x.LastRestock);
            HasProperty(x => x.ChangeReason);
            // LotNumber is the only property here chained with AddedFromVersion. Its Version
            // 1.56.0.1012 is the same value used for LotNumber in the serialized item instance
            // configuration.
            HasProperty(x => x.LotNumber)
                .AddedFromVersion(new Version(1, 56, 0, 1012));
        }
    }
}
