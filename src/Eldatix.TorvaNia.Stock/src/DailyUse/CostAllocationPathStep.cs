/*
 * One step of a cost allocation path. ToString prefers DefinitionValue, falls back to Value, and
 * gives an empty string when both are null, so null and "A1" yield "A1".
 */
namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class CostAllocationPathStep
    {
        public string LevelId { get; set; }

        public string LevelName { get; set; }

        public bool IsPhysical { get; set; }

        public string DefinitionId { get; set; }

        public string DefinitionValue { get; set; }

        public string Value { get; set; }

        public string CostCarrier { get; set; }

        public override string ToString()
        {
            return DefinitionValue ?? Value ?? "";
        }
    }
}
