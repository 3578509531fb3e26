/*
 * An ACL row bound to one pick list. The EntityId it exposes is the list's string PickListId, not
 * the internal integer key.
 */
using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.Stock
{
    public class PickListAcl : Acl
    {
        public string PickListId { get; set; }
        public int InternalPickListId { get; set; }
        public PickList PickList { get; set; }

        public override string EntityId {
            get { return PickListId; }
        }
    }
}
