using System.Collections.Generic;

namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    /// <summary>
    /// The layout reads the adapter makes from ASK_askcontrol.mdb. Where the Jet OLEDB provider
    /// cannot be had (a 64-bit or non-Windows process), an implementation set as AccessDb.StandIn
    /// answers them instead.
    /// </summary>
    public interface IAskLayout
    {
        List<Ask200Location> GetLocations(short boxNo);
        List<Ask200Shelf> GetShelfList(short boxNo);
    }

    public partial class AccessDb
    {
        /// <summary>
        /// When set, GetLocations and GetShelfList go to it instead of the database.
        /// </summary>
        public static IAskLayout StandIn { get; set; }
    }
}
