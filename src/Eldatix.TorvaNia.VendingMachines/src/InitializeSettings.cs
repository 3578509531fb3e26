using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.VendingMachines
{
    /// <summary>
    /// An unset ComPortNo is 0, which IsConfiguredComPortValid rejects. An unset Reason is
    /// Synchronization, the zero member. The base OnInitialize keeps only CustomerId, DeviceId and
    /// StorageDeviceId.
    /// </summary>
    public class InitializeSettings
    {
        /// <summary>
        /// Customer unique identifier
        /// </summary>
        public int CustomerId { get; set; }
        /// <summary>
        /// Pick device/machine unique identifier
        /// </summary>
        public string DeviceId { get; set; }
        /// <summary>
        /// Storage device/module unique identifier
        /// </summary>
        public string StorageDeviceId { get; set; }
        /// <summary>
        /// Seriall COM port number
        /// </summary>
        public short ComPortNo { get; set; }
        /// <summary>
        /// Device IP address
        /// </summary>
        public string IPAddress { get; set; }
        /// <summary>
        /// Device serial number
        /// </summary>
        public string SerialNo { get; set; }
        /// <summary>
        /// Device box number
        /// </summary>
        public short BoxNumber { get; set; }
        /// <summary>
        /// Storage modules configuration
        /// </summary>
        public StorageModuleInfo[] StorageModules { get; set; }
        /// <summary>
        /// User key-value identifers
        /// </summary>
        public IReadOnlyCollection<Tuple<string, string>> Claims { get; set; }
        /// <summary>
        /// Service start/login/refresh informer
        /// </summary>
        public InitializeReason Reason { get; set; }
    }
}
