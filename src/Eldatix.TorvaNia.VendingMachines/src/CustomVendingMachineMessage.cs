/*
 * Payload that AdapterBase serializes to JSON as a custom event's context; Type and Severity hold
 * enum ints.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.VendingMachines
{
    public class CustomVendingMachineMessage
    {
        public string[] Tokens { get; set; }
        public int Type { get; set; }
        public int Severity { get; set; }
        public Dictionary<string, string> Data { get; set; }
    }
}
