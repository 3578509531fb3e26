/*
 * Base for the user, user group and item links, each holding one cost allocation instance's key,
 * id and reference.
 */
namespace Eldatix.TorvaNia.Stock
{
    using Eldatix.TorvaNia.Domain.Model;

    public class CostAllocationInstanceRelation : Entity
    {
        public int CostAllocationInstanceInternalId { get; set; }

        public string CostAllocationInstanceId { get; set; }

        public CostAllocationInstance CostAllocationInstance { get; set; }
    }
}
