/*
 * Totals and locked totals per item and location, with their serial number collections; nothing
 * here keeps the counts and the collections equal.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class SerializedItemCount
    {
        public string ItemId { get; set; }
        public string LocationId { get; set; }
        public int Count { get; set; }
        public int LockedCount { get; set; }
        public ICollection<string> SerialNumbers { get; set; }
        public ICollection<string> LockedSerialNumbers { get; set; }
    }
}
