/*
 * Links a spare part to an assembly item, with a quantity and positions held as one string.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public class AssemblyItemSparePartView
    {
        public ItemRelationsView SparePart { get; set; }

        public ItemRelationsView AssemblyItem { get; set; }

        public int Quantity { get; set; }

        public string Positions { get; set; }
    }
}
