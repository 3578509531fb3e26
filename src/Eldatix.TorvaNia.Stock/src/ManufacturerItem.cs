/*
 * A data holder of four strings for a manufacturer reference and its order code, with no
 * behaviour.
 */
namespace Eldatix.TorvaNia.Stock
{
    public class ManufacturerItem
    {
        public string ManufacturerId { get; set; }
        public string ManufacturerName { get; set; }
        public string ManufacturerExternalId { get; set; }
        public string OrderCode { get; set; }
    }
}
