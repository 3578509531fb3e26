/*
 * Maps AccessPermissionView as a sync entity onto the AccessControl.AccessPermissionView table,
 * listing each permission flag as a column.
 */
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using System.Data.Entity.ModelConfiguration;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    public class AccessPermissionViewMap : EntityTypeConfiguration<AccessPermissionView>
    {
        public AccessPermissionViewMap()
        {
            // Shared sync-entity setup from the infrastructure extensions is applied before the
            // view-specific columns.
            this.ConfigureAsSyncEntity();

            // Each Property call below adds no extra configuration. The column keeps its default
            // type and nullability, and the mapping is listed in one place.
            Property(x => x.CanAssignItems);
            Property(x => x.CanConfirmPickReturnQuantity);
            Property(x => x.CanExitApplication);
            Property(x => x.CanOverrideCaRules);
            Property(x => x.CanOverridePickRules);
            Property(x => x.CanPerformInventory);
            Property(x => x.CanPerformInventoryDuringRestock);
            Property(x => x.CanRestockWithoutOrder);
            Property(x => x.CanReturnAsNotUsed);
            Property(x => x.CanReturnAsScrap);
            Property(x => x.CanReturnAsUsed);
            Property(x => x.CanReturnForRecycle);
            Property(x => x.CanReturnForService);
            Property(x => x.CanSeePrice);
            Property(x => x.CanRestock);
            Property(x => x.CanUpdateSfiApplication);
            Property(x => x.CanPickItems);
            Property(x => x.CanPickFromPredefinedPickLists);
            Property(x => x.CanSetupLocations);
            Property(x => x.CanChangeQuantityDuringPick);
            Property(x => x.CanCancelPick);
            Property(x => x.CanPickPhaseInItems);

            // Without this, the table would be named AccessPermissionView in the default schema,
            // because pluralizing is turned off in the context.
            this.ToTable("AccessPermissionView","AccessControl");
        }
    }
}
