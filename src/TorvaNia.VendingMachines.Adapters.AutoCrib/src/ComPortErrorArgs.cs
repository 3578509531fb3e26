/*
 * Event data telling whether a connection was lost or restored; each of the two static properties
 * returns a new instance on every read.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    public class ComPortErrorArgs : EventArgs
    {
        public bool IsConnectionLost { get; set; }

        public static ComPortErrorArgs ConnectionLost
        {
            get
            {
                return new ComPortErrorArgs { IsConnectionLost = true };
            }
        }

        public static ComPortErrorArgs ConnectionRestored
        {
            get
            {
                return new ComPortErrorArgs { IsConnectionLost = false };
            }
        }
    }
}
