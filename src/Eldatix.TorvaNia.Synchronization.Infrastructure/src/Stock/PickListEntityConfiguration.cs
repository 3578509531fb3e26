/*
 * Registers the PickList entity's synchronized properties, using an EmptyValidationService and the
 * type's simple name. The last two properties are marked with AddedFromVersion.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;
using System;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public sealed class PickListEntityConfiguration : SynchronizationEntityConfiguration<PickList>
    {
        public PickListEntityConfiguration(IDataTransferStorage<PickList> service)
            : base(service, new EmptyValidationService<PickList>(), typeof(PickList).Name)
        {
            this.HasProperty(x => x.AllowChangeQuantity);
            this.HasProperty(x => x.AllowPickMoreThanRequested);
            this.HasProperty(x => x.FixedQuantities);
            this.HasProperty(x => x.Name);
            this.HasProperty(x => x.Status);
            this.HasProperty(x => x.ExternalId);
            this.HasProperty(x => x.TargetDate);
            // ActiveTillDate and DeviceId share 1.56.0.4412. Under System.Version ordering this
            // comes after 1.56.0.1012, the version used for LotNumber on Pick, because the first
            // three components match and 4412 exceeds 1012.
            this.HasProperty(x => x.ActiveTillDate)
                .AddedFromVersion(new Version(1, 56, 0, 4412));
            this.HasProperty(x => x.DeviceId)
                .AddedFromVersion(new Version(1, 56, 0, 4412));
        }
    }
}
