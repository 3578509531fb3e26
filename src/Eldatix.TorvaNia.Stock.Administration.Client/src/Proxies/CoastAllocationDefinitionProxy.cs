/*
 * Holds a definition's id, value and level id, plus a flag allowing a custom value.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class CoastAllocationDefinitionProxy
    {
        public string Id { get; set; }

        public string Value { get; set; }

        public string LevelId { get; set; }

        public bool AllowCustomValue { get; set; }
    }
}
