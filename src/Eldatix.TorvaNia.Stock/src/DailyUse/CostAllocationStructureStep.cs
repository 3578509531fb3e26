/*
 * Stored cost allocation step, with the fields of CostAllocationPathStep plus a byte Order (0 to
 * 255); PickCostAllocation and ReturnCostAllocation extend it to tie steps to a pick or a return.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class CostAllocationStructureStep : Entity
    {
        public byte Order { get; set; }

        public string LevelId { get; set; }

        public string LevelName { get; set; }

        public bool IsPhysical { get; set; }

        public string DefinitionId { get; set; }

        public string DefinitionValue { get; set; }

        public string Value { get; set; }

        public string CostCarrier { get; set; }
    }
}
