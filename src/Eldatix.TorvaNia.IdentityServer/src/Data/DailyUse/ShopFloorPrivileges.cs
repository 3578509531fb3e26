/*
 * Named, per-customer set of boolean permissions for the shop floor, mapped to the Stock schema in
 * IdentityDailyUseDbContext. The flags cover picking, restocking, inventory, returns by condition,
 * location setup, rule overrides, price visibility, and exiting or updating the application.
 */
namespace Eldatix.TorvaNia.IdentityServer.Data.DailyUse
{
    internal sealed class ShopFloorPrivileges
    {
        /// <summary>
        /// Primary key by EF Core convention, because IdentityDailyUseDbContext configures no key
        /// for this type.
        /// </summary>
        public string Id { get; set; }

        public int CustomerId { get; set; }

        public bool IsDeleted { get; set; }

        public string Name { get; set; }

        public bool CanAssignItems { get; set; }

        public bool CanConfirmPickReturnQuantity { get; set; }

        public bool CanExitApplication { get; set; }

        public bool CanPerformInventory { get; set; }

        public bool CanPerformInventoryDuringRestock { get; set; }

        public bool CanRestockWithoutOrder { get; set; }

        public bool CanSeePrice { get; set; }

        public bool CanOverridePickRules { get; set; }

        public bool CanOverrideCaRules { get; set; }

        public bool CanReturnAsUsed { get; set; }

        public bool CanReturnAsNotUsed { get; set; }

        public bool CanReturnForService { get; set; }

        public bool CanReturnAsScrap { get; set; }

        public bool CanReturnForRecycle { get; set; }

        public bool CanRestock { get; set; }

        public bool CanUpdateSfiApplication { get; set; }

        public bool CanPickItems { get; set; }

        public bool CanPickFromPredefinedPickLists { get; set; }

        public bool CanSetupLocations { get; set; }

        public bool CanChangeQuantityDuringPick { get; set; }

        public bool CanCancelPick { get; set; }

        public bool CanPickPhaseInItems { get; set; }
    }
}
