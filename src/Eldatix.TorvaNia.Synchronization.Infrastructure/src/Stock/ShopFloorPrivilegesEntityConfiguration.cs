/*
 * Registers the ShopFloorPrivileges entity's name, type and permission flags for synchronization.
 * The injected validator is passed to the base together with the storage and the type's simple
 * name. Three flags are marked with AddedFromVersion, and properties are listed by topic rather
 * than by the version that introduced them.
 */
using System;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    /// <summary>
    /// A configuration class for the ShopFloorPrivileges entity. The purpose of this class is to allow filtration
    /// and parsing of data based on its version number and name.
    /// </summary>
    public class ShopFloorPrivilegesEntityConfiguration : SynchronizationEntityConfiguration<ShopFloorPrivileges>
    {
        /// <inheritdoc />
        public ShopFloorPrivilegesEntityConfiguration(IDataTransferStorage<ShopFloorPrivileges> service,
            IEntityValidationService<ShopFloorPrivileges> validator)
            : base(service, validator, typeof(ShopFloorPrivileges).Name)
        {
            // Here the lambda parameter is named y instead of x. The name has no effect on which
            // property is selected.
            this.HasProperty(y => y.Name);
            this.HasProperty(y => y.Type);
            this.HasProperty(y => y.CanAssignItems);
            this.HasProperty(y => y.CanConfirmPickReturnQuantity);
            this.HasProperty(y => y.CanExitApplication);
            this.HasProperty(y => y.CanPerformInventory);
            this.HasProperty(y => y.CanPerformInventoryDuringRestock)
                .AddedFromVersion(new Version(1, 49, 0, 0));
            this.HasProperty(y => y.CanRestock);
            this.HasProperty(y => y.CanRestockWithoutOrder);
            this.HasProperty(y => y.CanSeePrice);
            this.HasProperty(y => y.CanOverridePickRules);
            this.HasProperty(y => y.CanOverrideCaRules);
            this.HasProperty(y => y.CanReturnAsUsed);
            this.HasProperty(y => y.CanReturnAsNotUsed);
            this.HasProperty(y => y.CanReturnForService);
            this.HasProperty(y => y.CanReturnAsScrap);
            this.HasProperty(y => y.CanReturnForRecycle);
            this.HasProperty(y => y.CanUpdateSfiApplication);
            this.HasProperty(y => y.CanPickItems);
            this.HasProperty(y => y.CanPickFromPredefinedPickLists);
            this.HasProperty(y => y.CanSetupLocations);
            this.HasProperty(y => y.CanChangeQuantityDuringPick);
            this.HasProperty(y => y.CanCancelPick)
                .AddedFromVersion(new Version(1, 41, 0, 0));
            this.HasProperty(y => y.CanPickPhaseInItems)
                .AddedFromVersion(new Version(1, 50, 0, 0));
        }
    }
}
