/*
 * Holds one item id paired with the id of its alternative item and an ItemStatus value.
 */
using System;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers
{
    internal class AlternativeItemPair
    {
        public String ItemId { get; set; }

        public String AlternativeItemId { get; set; }

        public ItemStatus Status { get; set; }
    }
}
