using System.Collections.Concurrent;
using Eldatix.TorvaNia.VendingMachines;

namespace TorvaNia.VendingMachines.Adapters.Kardex
{
    public class KardexEventParams : EventParams
    {
        public string Reason { get; set; }
        public bool CanCancel { get; set; }
        public PickLocation[] PickLocations { get; set; }
    }
}
