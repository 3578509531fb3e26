/*
 * Pairs an item id with its properties, given as one string.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class ItemUpdateProxy
    {
        public string Id { get; set; }

        public string Properties { get; set; }
    }
}
