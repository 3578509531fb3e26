/*
 * Storage device settings: name, device identifier and type, communication port and box number as
 * shorts, IP address, serial number, manufacturer and capabilities. It holds values only.
 */
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class StorageDeviceView
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string DeviceId { get; set; }

        public DeviceType DeviceType { get; set; }

        public short CommunicationPort { get; set; }

        public string IPAddress { get; set; }

        public string SerialNumber { get; set; }

        public short BoxNumber { get; set; }
		
        public string Manufacturer { get; set; }
		
        public long Capabilities { get; set; }
    }
}
