/*
 * Request to create a pick list under the given id from available-for-pick items and a set of
 * definition ids.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views.PickLists
{
    public sealed class CreatePickListParameter
    {
        public string PickListId { get; set; }
        public ICollection<AvailableForPickView> Items { get; set; }
        public ICollection<string> DefinitionIds { get; set; }
    }
}
