/*
 * One requested pick: the item, the hardware address and location holding it, and the quantity.
 * ValidatePickLocations compares entries by Location and HardwareAddress.
 */
using System;

namespace Eldatix.TorvaNia.VendingMachines
{
    [System.Serializable]
    public class PickItemLocation
    {
        public string ItemId { get; set; }
        public string ItemIdentification { get; set; }
        public string HardwareAddress { get; set; }
        public string Location { get; set; }
        public string LocationId { get; set; }
        public string LocationRule { get; set; }
        public int Span { get; set; }
        public int Quantity { get; set; }
    }
}
