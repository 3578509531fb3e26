/*
 * Pairs a product access id with a product id.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Models
{
    public sealed class ProductQuantityLimit
    {
        public string ProductAccessId { get; set; }
        public string ProductId { get; set; }
    }
}
