/*
 * Item location view for returns that adds the ReturnSource of the return.
 */
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemLocationForReturnView : ItemLocationView
    {
        public ReturnSource Source { get; set; }
    }
}
