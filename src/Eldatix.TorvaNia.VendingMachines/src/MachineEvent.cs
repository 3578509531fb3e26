using System;

namespace Eldatix.TorvaNia.VendingMachines
{
    /// <summary>
    /// Action event from storage device object
    /// </summary>
    public class MachineEvent : EventArgs
    {
        /// <summary>
        /// Customer unique identifier
        /// </summary>
        public int CustomerId { get; set; }
        /// <summary>
        /// Vendibing machine identifier
        /// </summary>
        public string DeviceId { get; set; }
        /// <summary>
        /// Storage device identifier
        /// </summary>
        public string StorageDeviceId { get; set; }
        /// <summary>
        /// Event type
        /// </summary>
        public EventType EventType { get; set; }
        /// <summary>
        /// Device hardware address
        /// </summary>
        public string HardwareAddress { get; set; }
        /// <summary>
        /// Device unable location string name
        /// </summary>
        public string Location { get; set; }
        /// <summary>
        /// Tower module hardware number
        /// </summary>
        public string LocationId { get; set; }
        /// <summary>
        /// Zero based position hare address (deprecated)
        /// </summary>
        public string LocationCode { get; set; }
        /// <summary>
        /// Tower module defined drawer rule logic
        /// </summary>
        public string LocationRule { get; set; }
        /// <summary>
        /// USB/Serial connection port
        /// </summary>
        public short ComPortNumber { get; set; }
        /// <summary>
        /// StockLocation identifier
        /// </summary>
        public string ItemId { get; set; }
        /// <summary>
        /// Quantity of products located on ItemId StockLocation
        /// </summary>
        public int Quantity { get; set; }
        /// <summary>
        /// Real quantity of products. Optional
        /// </summary>
        public int? RealQuantity { get; set; }
        /// <summary>
        /// Context object containing custom event message
        /// </summary>
        public string EventContext { get; set; }
        /// <summary>
        /// Current transasction ID
        /// </summary>
        public string TransactionId { get; set; }
    }
}
