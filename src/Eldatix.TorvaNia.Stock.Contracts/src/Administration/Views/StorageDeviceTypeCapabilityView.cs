/*
 * Pairs a manufacturer name with a StorageDeviceCapability value.
 */
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public sealed class StorageDeviceTypeCapabilityView
    {
        public string Manufacturer { get; set; }

        public StorageDeviceCapability Capabilities { get; set; }
    }
}
