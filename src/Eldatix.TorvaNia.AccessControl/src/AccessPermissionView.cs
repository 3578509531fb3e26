/*
 * Entity made of independent boolean permission flags covering item assignment, picking,
 * restocking, inventory, returns by condition, location setup, price visibility and rule
 * overrides, with no logic tying the flags together.
 */
using System;

using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
	public class AccessPermissionView : Entity
	{
		public bool CanAssignItems { get; set; }
		public bool CanConfirmPickReturnQuantity { get; set; }
		public bool CanExitApplication { get; set; }
		public bool CanPerformInventory { get; set; }
		public bool CanPerformInventoryDuringRestock { get; set; }
		public bool CanRestock { get; set; }
		public bool CanRestockWithoutOrder { get; set; }
		public bool CanSeePrice { get; set; }
		public bool CanOverridePickRules { get; set; }
		public bool CanOverrideCaRules { get; set; }
		public bool CanReturnAsUsed { get; set; }
		public bool CanReturnAsNotUsed { get; set; }
		public bool CanReturnForService { get; set; }
		public bool CanReturnAsScrap { get; set; }
		public bool CanReturnForRecycle { get; set; }

		public bool CanUpdateSfiApplication { get; set; }
		public bool CanPickItems { get; set; }
		public bool CanPickFromPredefinedPickLists { get; set; }
		public bool CanSetupLocations { get; set; }
		public bool CanChangeQuantityDuringPick { get; set; }
		public bool CanCancelPick { get; set; }
		public bool CanPickPhaseInItems { get; set; }
		/// <summary>
		/// Static and not readonly, so it is shared by every instance and can be reassigned at run
		/// time; it is not part of any single view's state.
		/// </summary>
		public static Version SynchronizationUpToVersion = new Version(1, 63, 0, 0);
    }
}
