/*
 * The shared base for pick-list link rows, holding the list's internal key, string id and
 * navigation property.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    public class PickListRelation : Entity
    {
        public int PickListInternalId { get; set; }
        public string PickListId { get; set; }
        public virtual PickList PickList { get; set; }
    }
}
