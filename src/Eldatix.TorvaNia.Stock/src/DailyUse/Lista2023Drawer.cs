/*
 * Parses a JSON array of drawers, each with an id, a height, a controlled flag and a compartment
 * count; parse failures are rethrown wrapped with a BoardDiscovering message.
 */
using System;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class Lista2023Drawer
    {
        public uint Id { get; set; }

        public ushort Height { get; set; }

        public bool IsControlled { get; set; }

        /// <summary>
        /// A public field, not a property; Newtonsoft still reads it from JSON.
        /// </summary>
        public int Compartments;

        public static Lista2023Drawer[] Deserialize(string content)
        {
            try
            {
                return JsonConvert.DeserializeObject<Lista2023Drawer[]>(content);
            }
            catch (Exception exc)
            {
                throw new Exception("BoardDiscovering: Error parsing Lista2023 vending machine locations.", exc);
            }
        }
    }
}
