/*
 * Ties a cost allocation instance to one item by internal key, id and reference.
 */
namespace Eldatix.TorvaNia.Stock
{
    public class CostAllocationInstanceItemRelation : CostAllocationInstanceRelation
    {
        public int ItemInternalId { get; set; }

        public string ItemId { get; set; }

        public Item Item { get; set; }
    }
}
