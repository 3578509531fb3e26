/*
 * Concrete quantity restriction kind that adds no members to the shared base fields.
 */
namespace Eldatix.TorvaNia.Stock
{
    public class PickQuantityRestriction : QuantityRestriction
    {
    }
}
