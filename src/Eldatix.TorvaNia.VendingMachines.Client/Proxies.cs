namespace Eldatix.TorvaNia.VendingMachines.Client.Proxies
{
    /// <summary>
    /// Body of UpdateConfiguration: the storage modules of one storage device.
    /// </summary>
    public class UpdateConfigurationProxy
    {
        /// <summary>
        /// These bodies are sent as JSON with Json.NET's default settings, so a member left unset
        /// goes out as an explicit JSON null.
        /// </summary>
        public int CustomerId { get; set; }
        public string DeviceId { get; set; }
        public string StorageDeviceId { get; set; }
        public StorageModuleInfoProxy[] Modules { get; set; }
    }

    public class StorageModuleInfoProxy
    {
        public string Id { get; set; }
        public bool IsControlled { get; set; }
        public int LocationsCount { get; set; }
        public StockLocationInfoProxy[] StockLocations { get; set; }
    }

    public class StockLocationInfoProxy
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Position and size are optional; an unset value is sent as null rather than 0.
        /// </summary>
        public int? X { get; set; }
        public int? Y { get; set; }
        public int? SizeX { get; set; }
        public int? SizeY { get; set; }
    }
}
