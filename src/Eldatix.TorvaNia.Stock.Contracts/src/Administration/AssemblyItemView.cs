/*
 * Extends the item relations view with assembly identifiers, a quantity and one position string.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public class AssemblyItemView : ItemRelationsView
    {
        public string AssemblyId { get; set; }
        public string AssemblyItemId { get; set; }

        public int Quantity { get; set; }

        public string Position { get; set; }
    }
}
