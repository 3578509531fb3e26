/*
 * Pairs a pick id with a scrapped quantity.
 */
namespace Eldatix.TorvaNia.Stock.Administration
{
    public class Scrap
    {
        public string PickId { get; set; }
        public int Quantity { get; set; }
    }
}
