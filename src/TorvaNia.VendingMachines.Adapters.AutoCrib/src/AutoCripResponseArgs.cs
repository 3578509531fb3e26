/*
 * Event data carrying the lines of a device response.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    public class AutoCripResponseArgs : EventArgs
    {
        public string[] Data { get; set; }
    }
}
