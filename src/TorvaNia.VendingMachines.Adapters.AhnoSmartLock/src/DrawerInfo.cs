/*
 * Holds a cabinet id, a drawer position and that drawer's latch bytes. Latches starts as an empty
 * list.
 */
using System.Collections.Generic;

namespace TorvaNia.VendingMachines.Adapters.AhnoSmartLock
{
    internal class DrawerInfo
    {
        public short CabinetId { get; set; }

        public byte Position { get; set; }

        public List<byte> Latches { get; set; } = new List<byte>();
    }
}
