namespace Eldatix.TorvaNia.VendingMachines
{
    /// <summary>
    /// Configration model
    /// </summary>
    public class StorageModuleInfo
    {
        /// <summary>
        /// Storage device ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Can open/close StockLocation from remaote
        /// </summary>
        public bool IsControlled { get; set; }
        /// <summary>
        /// How many drawer to remember
        /// </summary>
        public int LocationsCount { get; set; }
        /// <summary>
        /// StockLocation information list
        /// </summary>
        public StockLocationInfo[] StockLocations { get; set; }

        /// <summary>
        /// Log text such as "StorageModule M1, 12 locations, controlled=True". LocationsCount is
        /// printed as stored, not counted from StockLocations.
        /// </summary>
        public override string ToString()
        {
            return $"StorageModule {Id}, {LocationsCount} locations, controlled={IsControlled}";
        }
    }
}
