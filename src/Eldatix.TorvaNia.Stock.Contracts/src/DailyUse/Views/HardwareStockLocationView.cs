/*
 * Describes a stock location in hardware terms: its storage device, its geometry (dimension,
 * offset, scale, X/Y/Z coordinates and tray size), its addressing data and its communication port.
 * It implements no authorization interface.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class HardwareStockLocationView
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string StorageDeviceId { get; set; }
        public string Manufacturer { get; set; }
        public Dimension Dimension { get; set; }
        public StockLocationOffset Offset { get; set; }
        public StockLocationScale Scale { get; set; }
        public int? X { get; set; }
        public int? Y { get; set; }
        public int? Z { get; set; }
        public int? TrayDepth { get; set; }
        public int? TrayWidth { get; set; }
        public int? BoxNumber { get; set; }
        public string Address { get; set; }
        public string OpeningAddress { get; set; }
        public string SerialNumber { get; set; }
        public bool IsAddressControlled { get; set; }
        public int CommunicationPort { get; set; }
        public string DeviceId { get; set; }
        /// <summary>
        /// StorageDeviceType is a raw int rather than an enum, so any value is accepted as it is.
        /// </summary>
        public int StorageDeviceType { get; set; }
    }
}
