/*
 * Configures ItemLocationQuantity for the synchronization base. It registers the entity's own
 * quantity fields, paths into its ItemLocationAssignment, and that assignment's ids as flat
 * properties.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class ItemLocationQuantityEntityConfiguration : SynchronizationEntityConfiguration<ItemLocationQuantity>
    {
        /// <summary>
        /// Only the storage service is injected. The validator passed to the base is a new
        /// EmptyValidationService created for each instance, so callers need no validator for this
        /// type.
        /// </summary>
        public ItemLocationQuantityEntityConfiguration(IDataTransferStorage<ItemLocationQuantity> service) 
            : base(service, new EmptyValidationService<ItemLocationQuantity>(), typeof(ItemLocationQuantity).Name)
        {
            HasProperty(x => x.Quantity);
            HasProperty(x => x.LastInventory);
            HasProperty(x => x.LastRestock);
            HasProperty(x => x.ChangeReason);
            HasProperty(x => x.ItemLocationAssignment.ItemId);
            HasProperty(x => x.ItemLocationAssignment.LocationId);
            HasProperty(x => x.ItemLocationAssignment.LastRestock);
            HasProperty(x => x.ItemLocationAssignment.MaxQuantity);
            HasProperty(x => x.ItemLocationAssignment.Quantity);
            HasProperty(x => x.ItemLocationAssignment.Rule);
            HasProperty(x => x.ItemLocationAssignment.Id);
            HasProperty(x => x.ItemLocationAssignment.InternalId);
            
            // The assignment object itself is declared with HasRequiredNestedProperty. Its ids
            // appear both as the nested Id and InternalId paths above and as the flat
            // ItemLocationAssignmentId and ItemLocationAssignmentInternalId below.
            HasRequiredNestedProperty(x => x.ItemLocationAssignment);
            HasProperty(x => x.ItemLocationAssignmentInternalId);
            HasProperty(x => x.ItemLocationAssignmentId);
        }
    }
}
