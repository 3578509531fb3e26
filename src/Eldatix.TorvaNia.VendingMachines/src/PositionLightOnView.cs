/*
 * A storage device and the integer positions to light in it.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.VendingMachines
{
    public class PositionLightOnView
    {
        public string StorageDeviceId { get; set; }
        public ICollection<int> Positions { get; set; }
    }
}
