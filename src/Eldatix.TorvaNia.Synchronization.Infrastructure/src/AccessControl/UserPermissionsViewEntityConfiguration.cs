/*
 * Registers twenty-two permission flags of AccessPermissionView with the synchronization base
 * class, passing the injected storage and validator through. Three of the flags also carry the
 * version they were added in.
 */
using System;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.AccessControl
{
    public class UserPermissionsViewEntityConfiguration : SynchronizationEntityConfiguration<AccessPermissionView>
    {
        /// <summary>
        /// The entity name handed to the base comes from AccessPermissionView, not from this
        /// class's own name, so it is "AccessPermissionView".
        /// </summary>
        public UserPermissionsViewEntityConfiguration(IDataTransferStorage<AccessPermissionView> service, IEntityValidationService<AccessPermissionView> validator) : base(service, validator, typeof(AccessPermissionView).Name)
        {
            HasProperty(x => x.CanAssignItems);
            HasProperty(x => x.CanConfirmPickReturnQuantity);
            HasProperty(x => x.CanExitApplication);
            HasProperty(x => x.CanPerformInventory);
            // new Version(1, 49, 0, 0) means major 1, minor 49, build 0, revision 0. The versioned
            // entries are not listed in version order; the 1.41 and 1.50 entries come further
            // down.
            HasProperty(x => x.CanPerformInventoryDuringRestock).AddedFromVersion(new Version(1, 49, 0, 0));
            HasProperty(x => x.CanRestockWithoutOrder);
            HasProperty(x => x.CanSeePrice);
            HasProperty(x => x.CanOverridePickRules);
            HasProperty(x => x.CanOverrideCaRules);
            HasProperty(x => x.CanReturnAsUsed);
            HasProperty(x => x.CanReturnAsNotUsed);
            HasProperty(x => x.CanReturnForService);
            HasProperty(x => x.CanReturnAsScrap);
            HasProperty(x => x.CanReturnForRecycle);
            HasProperty(x => x.CanRestock);
            HasProperty(x => x.CanUpdateSfiApplication);
            HasProperty(x => x.CanPickItems);
            HasProperty(x => x.CanPickFromPredefinedPickLists);
            HasProperty(x => x.CanSetupLocations);
            HasProperty(x => x.CanChangeQuantityDuringPick);
            // Flags without AddedFromVersion carry no version marking at all.
            HasProperty(x => x.CanCancelPick).AddedFromVersion(new Version(1, 41, 0, 0));
            HasProperty(x => x.CanPickPhaseInItems).AddedFromVersion(new Version(1, 50, 0, 0));
        }
    }
}
