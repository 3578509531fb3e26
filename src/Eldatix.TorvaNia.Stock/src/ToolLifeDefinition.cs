using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Life of a tool: a value and the unit it is counted in.
    /// </summary>
    public class ToolLifeDefinition
    {
        public int? Value { get; set; }
        public ToolLifeUnit? Unit { get; set; }
    }
}
