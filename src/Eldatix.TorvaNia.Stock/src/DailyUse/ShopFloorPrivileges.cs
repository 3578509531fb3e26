/*
 * Holds the rights a shop-floor user has, one boolean per action such as picking, each kind of
 * return, restocking, inventory, location setup and overriding rules, on top of Privileges. It
 * also implements IAclType so it can be handled as an access-control entry.
 */
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class ShopFloorPrivileges : Privileges, IAclType
    {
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

        /// <summary>
        /// Explicit implementation that forwards to the inherited Name, so reading or writing
        /// through IAclType changes the same value as the Privileges member rather than a second
        /// copy.
        /// </summary>
        string IAclType.Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

        /// <summary>
        /// Same forwarding for the type: IAclType.Type and the inherited Type are one value.
        /// </summary>
        AclType IAclType.Type
        {
            get { return base.Type; }
            set { base.Type = value; }
        }
    }
}
