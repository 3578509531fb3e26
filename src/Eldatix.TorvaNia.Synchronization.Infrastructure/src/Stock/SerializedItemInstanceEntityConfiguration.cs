/*
 * Registers the SerializedItemInstance entity's properties for synchronization. Unlike the pick
 * configurations, the validator is injected and passed to the base class along with the storage
 * and the type's simple name. Three properties are marked with AddedFromVersion, and the rest
 * carry no version marker.
 */
using System;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    /// <summary>
    /// A configuration class for the SerializedItemInstance entity. The purpose of this class is to allow filtration
    /// and parsing of data based on its version number and name.
    /// </summary>
    public class SerializedItemInstanceEntityConfiguration : SynchronizationEntityConfiguration<SerializedItemInstance>
    {
        /// <inheritdoc />
        public SerializedItemInstanceEntityConfiguration(IDataTransferStorage<SerializedItemInstance> service,
            IEntityValidationService<SerializedItemInstance> validator)
            : base(service, validator, typeof(SerializedItemInstance).Name)
        {
            this.HasProperty(x => x.SerialNumber);
            this.HasProperty(x => x.InstanceStatus);
            this.HasProperty(x => x.DueDate);
            this.HasProperty(x => x.AutoScrapDate);
            // new Version("1.42") leaves Build and Revision undefined (-1), so it compares lower
            // than 1.42.0.0. The other thresholds here use four components.
            this.HasProperty(x => x.TargetServiceDate)
                .AddedFromVersion(new Version("1.42"));
            this.HasProperty(x => x.LastService);
            this.HasProperty(x => x.LastPick);
            this.HasProperty(x => x.TimeFirstUse);
            this.HasProperty(x => x.NumberOfTimesUsed);
            this.HasProperty(x => x.PickedSeconds);
            this.HasProperty(x => x.ItemId);
            this.HasProperty(x => x.ItemInternalId);
            this.HasProperty(x => x.StockLocationId);
            this.HasProperty(x => x.StockLocationInternalId);
            // Declaration order follows no version order: 1.46.0.4312 here falls between 1.42
            // above and 1.56.0.1012 below.
            this.HasProperty(x => x.ToolLifeConsumed)
                .AddedFromVersion(new Version(1, 46, 0, 4312));
            this.HasProperty(x => x.LotNumber)
                .AddedFromVersion(new Version(1, 56, 0, 1012));
        }
    }
}
