/*
 * Minimal pick view of one item action: ids, version, available quantity and the serial numbers
 * involved.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ItemActionForPickView
    {
        public String Id { get; set; }
        public Int32 Version { get; set; }
        public String ItemId { get; set; }
        public String ItemActionListId { get; set; }
        public Int32 AvailableQuantity { get; set; }
        public ICollection<String> SerialNumbers { get; set; }
    }
}
