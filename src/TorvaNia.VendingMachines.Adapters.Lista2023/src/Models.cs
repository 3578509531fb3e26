/*
 * Holds the adapter's data types: a queued-location entry, a drawer description, and a parser for
 * "drawer-compartment" location strings.
 */
using System;

namespace TorvaNia.VendingMachines.Adapters.Lista2023
{
    /// <summary>
    /// UsageCounter holds the compartment usage count read at unlock. IsLocationOpenedSent keeps
    /// LocationOpenedEvent to one per entry.
    /// </summary>
    internal class ListaItemLocationInfo : Eldatix.TorvaNia.VendingMachines.ItemLocationInfo
    {
        public uint UsageCounter { get; set; }
        public bool IsLocationOpenedSent { get; set; }
    }

    internal class DrawerInfo
    {
        public UInt32 Id { get; set; }
        public UInt16 Height { get; set; }
        public bool IsControlled { get; set; }
        public Byte? Led1 { get; set; }
        public Byte? Leds { get; set; }
        public Int32 Compartments;
    }

    internal class LocationParser
    {
        /// <summary>
        /// Splits at the first '-', e.g. "3-12" gives (3, 12). A blank string or one without a dash
        /// throws. Byte.Parse throws on non-numbers or values over 255, e.g. "300-1", and "1-2-3"
        /// fails on "2-3".
        /// </summary>
        public static (byte drawer, byte compartment) ParseLocation(string location)
        {
            if (String.IsNullOrWhiteSpace(location))
            {
                throw new Exception("Lista2023: invalid location");
            }

            var index = location.IndexOf("-");
            if (index == -1)
            {
                throw new Exception($"Lista2023: invalid location '{location}'");
            }

            var drawerHelper = Byte.Parse(location.Substring(0,index));
            return (drawer: Byte.Parse(location.Substring(0, index)), compartment: Byte.Parse(location.Substring(index + 1)));
        }
    }
}
