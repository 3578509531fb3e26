/*
 * Minimal link from one item to a location, with a non-nullable assignment rule; lists of these
 * make up AssignedItems.
 */
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemAssignmentView
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public LocationAssignmentRule LocationRule { get; set; }
    }
}
