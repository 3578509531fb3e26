/*
 * Wraps a single id, used as the element of the relation lists in CostAllocationInstanceProxy.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class CostAllocationInstanceRelationsProxy
    {
        public string Id { get; set; }
    }
}
