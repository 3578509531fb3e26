namespace Eldatix.TorvaNia.VendingMachines.Client.Model
{
    /// <summary>
    /// Where a stock location is in the hardware: adapter (AdapterType value), port, module address and compartment.
    /// </summary>
    public class HardwareLocationInformation
    {
        public int AdapterType { get; set; }
        public short CommunicationPort { get; set; }
        public string Address { get; set; }
        public string CompartmentAddress { get; set; }
        public string StorageDeviceId { get; set; }
        public int StorageDeviceType { get; set; }
    }

    /// <summary>
    /// A storage device of the shop floor device with its adapter and connection.
    /// </summary>
    public class StorageDeviceInformation
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int AdapterType { get; set; }
        public short CommunicationPort { get; set; }
        public string IPAddress { get; set; }
        public string SerialNumber { get; set; }
        public short BoxNumber { get; set; }
    }
}
