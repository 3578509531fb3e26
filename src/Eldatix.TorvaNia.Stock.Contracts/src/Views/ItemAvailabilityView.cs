/*
 * Where an item is available: stock, device and storage device, each with id and name, plus a
 * quantity and a location text. It carries no access-check info.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ItemAvailabilityView
    {
        public String Id { get; set; }
        public String ItemId { get; set; }
        public String StockId { get; set; }
        public String StockName { get; set; }
        public String DeviceId { get; set; }
        public String DeviceName { get; set; }
        public String StorageDeviceId { get; set; }
        public String StorageDeviceName { get; set; }
        public Int32 Quantity { get; set; }
        public String Location { get; set; }
    }
}
