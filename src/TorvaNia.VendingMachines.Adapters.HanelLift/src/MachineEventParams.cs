/*
 * Event parameters extending EventParams with a reason string and an array of pick locations.
 */
namespace TorvaNia.VendingMachines.Adapters.HanelLift
{
    using Eldatix.TorvaNia.VendingMachines;

    public class MachineEventParams : EventParams
    {
        public string Reason { get; set; }

        public PickLocation[] PickLocations { get; set; }
    }
}
