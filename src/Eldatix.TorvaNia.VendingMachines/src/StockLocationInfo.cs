namespace Eldatix.TorvaNia.VendingMachines
{
    /// <summary>
    /// Configration model
    /// </summary>
    public class StockLocationInfo
    {
        /// <summary>
        /// StockLocation ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// StockLocation name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// StockLocation X-axis position
        /// </summary>
        public int? X { get; set; }
        /// <summary>
        /// StockLocation Y-axis position
        /// </summary>
        public int? Y { get; set; }
        /// <summary>
        /// StockLocation X-axis span
        /// </summary>
        public int? SizeX { get; set; }
        /// <summary>
        /// StockLocation Y-axis span
        /// </summary>
        public int? SizeY { get; set; }
    }
}
