/*
 * Pairs a manufacturer id with that manufacturer's order code.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class ManufacturerItemProxy
    {
        public string ManufacturerId { get; set; }
        public string OrderCode { get; set; }
    }
}
