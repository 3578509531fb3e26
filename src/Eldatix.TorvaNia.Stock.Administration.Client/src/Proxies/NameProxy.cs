/*
 * Pairs an external id with a name, both plain strings.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class NameProxy
    {
        public string ExternalId { get; set; }

        public string Name { get; set; }
    }
}
