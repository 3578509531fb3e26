/*
 * Cost allocation step bound to one return by a public id, an internal id and a navigation.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class ReturnCostAllocation : CostAllocationStructureStep
    {
        public string ReturnId { get; set; }

        public int ReturnInternalId { get; set; }

        public virtual Return Return { get; set; }
    }
}
