/*
 * Links a pick list to a Value under a CA level and definition, with an integer Order.
 */
namespace Eldatix.TorvaNia.Stock
{
    public class PickListCARelation : PickListRelation
    {
        public string CALevelId { get; set; }
        public string CADefinitionId { get; set; }
        public string Value { get; set; }
        public int Order { get; set; }
    }
}
