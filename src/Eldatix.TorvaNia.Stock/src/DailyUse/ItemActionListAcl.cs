/*
 * Access entry for one item action list, linked by public and internal ids; EntityId reports the
 * public ItemActionListId.
 */
using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class ItemActionListAcl : Acl {
        public string ItemActionListId { get; set; }
        public int InternalItemActionListId { get; set; }
        public virtual ItemActionList ItemActionList { get; set; }
        public override string EntityId => this.ItemActionListId;
    }
}
