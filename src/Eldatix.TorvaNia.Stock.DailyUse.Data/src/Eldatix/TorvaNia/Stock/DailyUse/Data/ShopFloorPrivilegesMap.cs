/*
 * Maps shop floor user privileges to Stock.ShopFloorPrivileges as a privileges sync entity, with
 * one column per permission flag.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    using System.Data.Entity.ModelConfiguration;

    using Eldatix.TorvaNia.Infrastructure.EntityFramework;

    public class ShopFloorPrivilegesMap : EntityTypeConfiguration<ShopFloorPrivileges>
    {
        public ShopFloorPrivilegesMap()
        {
            // Common privileges sync-entity setup from the infrastructure extensions runs first,
            // before the permission columns are declared.
            this.ConfigureAsPrivilegesSyncEntity();

            // Each Can property is listed without options, so its nullability follows its CLR
            // type; a new permission property added here becomes a new column and changes the
            // model.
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
            Property(x => x.CanUpdateSfiApplication);
            Property(x => x.CanPickItems);
            Property(x => x.CanPickFromPredefinedPickLists);
            Property(x => x.CanSetupLocations);
            Property(x => x.CanChangeQuantityDuringPick);
            Property(x => x.CanCancelPick);
            Property(x => x.CanPickPhaseInItems);

            ToTable("ShopFloorPrivileges", "Stock");
        }
    }
}
