using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.VendingMachines
{
    /// <summary>
    /// Outward event record. Unlike MachineEvent it carries the adapter type, requested operation
    /// and claims, and its EventContext is an object rather than a string.
    /// </summary>
    [System.Serializable]
    public class VendingMachineEvent
    {
        /// <summary>
        /// Customer unique identifier
        /// </summary>
        public int CustomerId { get; set; }
        public string DeviceId { get; set; }
        public string StorageDeviceId { get; set; }
        public EventType EventType { get; set; }
        /// <summary>
        /// Adapter type which fired event/
        /// </summary>
        public AdapterType AdapterType { get; set; }
        public string HardwareAddress { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// Tower module operation service identifier
        /// </summary>
        public string LocationId { get; set; }
        /// <summary>
        /// Raw representation for HardwareAddress, the only advice: it's zero based
        /// </summary>
        public string LocationCode { get; set; }
        public string LocationRule { get; set; }
        public OperationType RequestOperationType { get; set; }
        public string PickedItemId { get; set; }
        /// <summary>
        /// A plain int, so 0 cannot be told apart from unset, unlike the nullable RealQuantity.
        /// </summary>
        public int PickedQuantity { get; set; }
        /// <summary>
        /// If display real quantity of product. Optional
        /// </summary>
        public int? RealQuantity { get; set; }
        public short ComPortNumber { get; set; }
        /// <summary>
        /// Vending machine event related user claims.
        /// </summary>
        public IReadOnlyCollection<Tuple<string, string>> Claims { get; set; }
        /// <summary>
        /// Unique identifier of vending machine process.
        /// </summary>
        public string TransactionId { get; set; }
        /// <summary>
        /// Event context in json format, mainly used for fetching an incoming tray event.
        /// </summary>
        public object EventContext { get; set; }
    }
}
