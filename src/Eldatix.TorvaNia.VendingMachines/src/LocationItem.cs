/*
 * Pairs a location id with an item id and a location rule.
 */
namespace Eldatix.TorvaNia.VendingMachines
{
    public class LocationItem
    {
        public string LocationId { get; set; }
        public string ItemId { get; set; }
        public string LocationRule { get; set; }
    }
}
