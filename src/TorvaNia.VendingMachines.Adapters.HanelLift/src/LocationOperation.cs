/*
 * Holds a pick location together with a reason string.
 */
namespace TorvaNia.VendingMachines.Adapters.HanelLift
{
    internal class LocationOperation
    {
        public string Reason { get; set; }

        public PickLocation Location { get; set; }
    }
}
