/*
 * Pairs an item id with an optional quantity, which may be null.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers
{
    internal class AlternativeQuantity
    {
        public String ItemId { get; set; }

        public Int32? Quantity { get; set; }
    }
}
