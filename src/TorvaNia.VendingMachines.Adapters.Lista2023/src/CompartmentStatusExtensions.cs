/*
 * Treats a compartment as opened when its usage count differs from its location's stored counter.
 */
using TorvaNia.VendingMachines.Adapters.Lista2023.Models;

namespace TorvaNia.VendingMachines.Adapters.Lista2023
{
    internal static class CompartmentStatusExtensions
    {
        public static bool WasOpened(this CompartmentStatus status, ListaItemLocationInfo locationInfo)
        {
            // Any difference counts, whether higher or lower.
            return (status.UsageCount != locationInfo.UsageCounter);
        }
    }
}
