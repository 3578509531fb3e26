/*
 * Plain data carrier that pairs a product with a numbered position in a position group and
 * enclosure, optionally with a quantity change.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client.Contracts
{
    public sealed class ItemPositionAssignment
    {
        public int Position { get; set; }
        public string ProductId { get; set; }
        public string PositionGroupId { get; set; }
        public string EnclosureId { get; set; }
        public int? QuantityChange {get;set;}

        public override string ToString() => $"Item {ProductId} on {Position}";
    }
}
