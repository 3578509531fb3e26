/*
 * Cost allocation step bound to one pick by PickId and a Pick navigation; ToString shows the pick
 * id and the value.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class PickCostAllocation : CostAllocationStructureStep
    {
        public string PickId { get; set; }

        public virtual Pick Pick { get; set; }

        public override string ToString()
        {
            return $"PickCA (PickId={PickId}, CAValue={Value}";
        }
    }
}
