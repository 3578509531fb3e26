using System.Collections.Generic;

namespace Eldatix.TorvaNia.VendingMachines
{
    /// <summary>
    /// Plain parameter holder. StorageModules is null unless it is set.
    /// </summary>
    public class RescanParams
    {
        /// <summary>
        /// Storage module identifier
        /// </summary>
        public string StorageDeviceId { get; set; }
        /// <summary>
        /// Collect drawer count from list of Storage modules
        /// </summary>
        public IEnumerable<string> StorageModules { get; set; }
    }
}
