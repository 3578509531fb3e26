/*
 * Same action fields as ItemLocationForItemActionView, but Type uses default serialization instead
 * of StringEnumConverter.
 */
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class LocationsForItemActionView : ItemLocationView
    {
        public string ItemActionListId { get; set; }

        public string ItemActionId { get; set; }

        public ItemActionType Type { get; set; }
    }
}
