/*
 * Configures ItemLocationAssignment for the synchronization base by passing it the storage
 * service, the validator and the type name. It then registers flat properties, including both the
 * public and the internal ids for item and location.
 */
using System;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class ItemLocationAssignmentEntityConfiguration : SynchronizationEntityConfiguration<ItemLocationAssignment>
    {
        public ItemLocationAssignmentEntityConfiguration(IDataTransferStorage<ItemLocationAssignment> service, IEntityValidationService<ItemLocationAssignment> validator) 
            : base(service, validator, typeof(ItemLocationAssignment).Name)
        {
            HasProperty(x => x.Quantity);
            HasProperty(x => x.MaxQuantity);
            HasProperty(x => x.Rule);
            HasProperty(x => x.ItemId);
            HasProperty(x => x.ItemInternalId);
            HasProperty(x => x.LocationId);
            HasProperty(x => x.LocationInternalId);
            HasProperty(x => x.LastInventory);
            HasProperty(x => x.LastRestock);
            // LotNumber is the only property here with a version marker, 1.56.0.1012, and none of
            // them is chained with IsRequired.
            HasProperty(x => x.LotNumber).AddedFromVersion(new Version("1.56.0.1012"));
        }
    }
}
