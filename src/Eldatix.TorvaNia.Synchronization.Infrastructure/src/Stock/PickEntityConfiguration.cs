/*
 * Registers the Pick entity's properties for synchronization, passing an EmptyValidationService
 * instead of an injected validator and the type's simple name as the configuration name. The last
 * two properties are marked with AddedFromVersion.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;
using System;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public sealed class PickEntityConfiguration : SynchronizationEntityConfiguration<Pick>
    {
        public PickEntityConfiguration(IDataTransferStorage<Pick> service)
            : base(service, new EmptyValidationService<Pick>(), typeof(Pick).Name)
        {
            this.HasProperty(x => x.AsSinglePick);
            this.HasProperty(x => x.AsSparePart);
            this.HasProperty(x => x.DeviceId);
            this.HasProperty(x => x.DueDate);
            this.HasProperty(x => x.ItemId);
            this.HasProperty(x => x.ItemState);
            this.HasProperty(x => x.PickListId);
            this.HasProperty(x => x.PickListInternalId);
            this.HasProperty(x => x.Quantity);
            this.HasProperty(x => x.ReturnedQuantity);
            this.HasProperty(x => x.SerialNumber);
            this.HasProperty(x => x.StockLocationId);
            this.HasProperty(x => x.TransactionId);
            this.HasProperty(x => x.UserGroupName);
            this.HasProperty(x => x.UserName);
            // 1.56.0.1012 is the same version that SerializedItemInstanceEntityConfiguration uses
            // for its LotNumber.
            this.HasProperty(x => x.LotNumber)
                .AddedFromVersion(new Version(1, 56, 0, 1012));
            this.HasProperty(x => x.CreatedIn)
                .AddedFromVersion(ReturnedQuantityEntityConfiguration.FromVersion);
        }
    }
}
