/*
 * Carries the fields for creating a definition and has no Id property, unlike
 * CoastAllocationDefinitionProxy.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class CostAllocationDefinitionCreateProxy
    {
        public string Value { get; set; }

        public bool IsActive { get; set; }

        public string CostCarrier { get; set; }

        public string LevelId { get; set; }
    }
}
