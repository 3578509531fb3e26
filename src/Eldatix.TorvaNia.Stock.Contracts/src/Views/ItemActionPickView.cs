/*
 * Sealed pick view of one item action with its list, type, device and item ids, and four
 * quantities that are plain ints and read 0 when unset.
 */
using System;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public sealed class ItemActionPickView
    {
        public String Id { get; set; }
        public String ItemActionListId { get; set; }
        public ItemActionType Type { get; set; }
        public String DeviceId { get; set; }
        public Int32 TotalQuantity { get; set; }
        public Int32 AvailableQuantity { get; set; }
        public Int32 RestockedQuantity { get; set; }
        public Int32 NotReceivedQuantity { get; set; }
				public System.String ItemId { get; set; }

    }
}
