/*
 * Extends EventParams with a reason text and the event's pick locations.
 */
using Eldatix.TorvaNia.VendingMachines;

namespace TorvaNia.VendingMachines.Adapters.ModulaLift
{
    public class ModulaEventParams : EventParams
    {
        public string Reason { get; set; }

        public PickLocation[] PickLocations { get; set; }
    }
}
