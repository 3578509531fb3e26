/*
 * Ties an instance id to a parent id and a definition id, all plain strings.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class CostAllocationInstanceDefinitionProxy
    {
        public string Id { get; set; }

        public string ParentId { get; set; }

        public string DefinitionId { get; set; }
    }
}
