/*
 * Adds to AvailableForPickView the quantity available for a pick list line and its availability
 * state; authorization comes from the base view.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Views.PickLists
{
    public sealed class AvailableForPickFromPickListView : AvailableForPickView, IAuthorizedViewEntity
    {
        public int AvailableQuantity { get; set; }
        public PickAvailabilityState State { get; set; }
    }
}
