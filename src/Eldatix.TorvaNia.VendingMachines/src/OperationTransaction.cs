namespace Eldatix.TorvaNia.VendingMachines
{
    /// <summary>
    /// Operation information object
    /// </summary>
    public class OperationTransaction
    {
        /// <summary>
        /// Transaction ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Customer ID
        /// </summary>
        public int CustomerId { get; set; }
        /// <summary>
        /// StorageDevice ID
        /// </summary>
        public string StorageDeviceId { get; set; }
        /// <summary>
        /// StockLocation ID
        /// </summary>
        public string StockLocationId { get; set; }
        /// <summary>
        /// Tower module defined drawer rule logic
        /// </summary>
        public string LocationRule { get; set; }
        /// <summary>
        /// Quantity dispensed in during operation
        /// </summary>
        public int? QtyDispensed { get; set; }

    }
}
