/*
 * Lists the DailyUseSerializedItemInstance members that take part in synchronization, three of
 * them chained with AddedFromVersion; System is imported for the Version type.
 */
using System;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class DailyUseSerializedItemInstanceEntityConfiguration : SynchronizationEntityConfiguration<DailyUseSerializedItemInstance>
    {
        /// <summary>
        /// The storage service is injected, the validator is a new EmptyValidationService, and the
        /// base name resolves to "DailyUseSerializedItemInstance".
        /// </summary>
        public DailyUseSerializedItemInstanceEntityConfiguration(IDataTransferStorage<DailyUseSerializedItemInstance> service)
            : base(service, new EmptyValidationService<DailyUseSerializedItemInstance>(), typeof(DailyUseSerializedItemInstance).Name)
        {
            HasProperty(x => x.SerialNumber);
            HasProperty(x => x.InstanceStatus);
            HasProperty(x => x.DueDate);
            HasProperty(x => x.AutoScrapDate);
            // new Version(1, 42) leaves Build and Revision undefined (-1), so it is not equal to
            // new Version(1, 42, 0, 0) and compares lower than it.
            HasProperty(x => x.TargetServiceDate).AddedFromVersion(new Version(1, 42));
            HasProperty(x => x.LastCalibration);
            HasProperty(x => x.LastService);
            HasProperty(x => x.LastPick);
            HasProperty(x => x.TimeFirstUse);
            HasProperty(x => x.NumberOfTimesUsed);
            HasProperty(x => x.PickedSeconds);
            // ToolLifeConsumed and LotNumber use full four-part versions, 1.46.0.4312 and
            // 1.56.0.1012, unlike the two-part version on TargetServiceDate.
            HasProperty(x => x.ToolLifeConsumed)
                .AddedFromVersion(new Version(1, 46, 0, 4312));
            HasProperty(x => x.ItemId);
            HasProperty(x => x.StockLocationId);
            HasProperty(x => x.LotNumber)
                .AddedFromVersion(new Version(1, 56, 0, 1012));
        }
    }
}
