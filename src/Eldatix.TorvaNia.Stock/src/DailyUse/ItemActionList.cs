/*
 * Stored header of an item action list, with type, active flag, vendor, stock and device. It owns
 * its ItemAction lines through Actions and its access entries through Acl, both virtual navigation
 * collections.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.DailyUse {
    /// <summary>
    /// Implements IAuthorizedEntity with ItemActionListAcl, whose EntityId returns this list's
    /// ItemActionListId.
    /// </summary>
    public class ItemActionList : Entity, IAuthorizedEntity<ItemActionListAcl> {
        public string ItemActionListId { get; set; }
        public ItemActionType Type { get; set; }
        public bool IsActive { get; set; }
        public string VendorName { get; set; }
        public string StockName { get; set; }
        public string DeviceName { get; set; }
        public string VendorId { get; set; }
        public string StockId { get; set; }
        public string DeviceId { get; set; }
        public string Reference { get; set; }
        public virtual ICollection<ItemAction> Actions { get; set; }
        public virtual ICollection<ItemActionListAcl> Acl { get; set; }

        public override string ToString() {
            return $"ItemActionList(Type={Type},Id={ItemActionListId})";
        }
    }
}
