/*
 * Event data reporting whether a monitored door is closed.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    class DoorStatusArgs : EventArgs
    {
        public bool DoorIsClosed { get; set; }
    }
}
