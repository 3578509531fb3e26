/*
 * A named kind of cost allocation level, with a flag that marks it fixed; CostAllocationLevel
 * refers to it.
 */
namespace Eldatix.TorvaNia.Stock
{
    using Eldatix.TorvaNia.Domain.Model;

    public class CostAllocationLevelType : Entity
    {
        public string Name { get; set; }

        public bool IsFixed { get; set; }

        public override string ToString()
        {
            return $"CostAllocationStepType(Name={Name},IsFixed={IsFixed})";
        }
    }
}
