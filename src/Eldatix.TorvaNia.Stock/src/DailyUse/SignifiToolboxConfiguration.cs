/*
 * Reads a toolbox layout from JSON. The configuration holds a list of drawers; each drawer carries
 * its cabinet id, dimensions, row and column counts, a position and eight compartment arrays A to
 * H, and exposes checks on whether its data is consistent.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class SignifiToolboxConfiguration
    {
        public List<SignifiToolboxDrawer> Drawers { get; set; }

        /// <summary>
        /// Parses with Json.NET; any failure, such as malformed JSON, is rethrown as a general
        /// Exception with a fixed message and the original as InnerException.
        /// </summary>
        public static SignifiToolboxConfiguration Deserialize(string content)
        {
            try
            {
                return JsonConvert.DeserializeObject<SignifiToolboxConfiguration>(content);
            }
            catch (Exception ex)
            {
                throw new Exception("ToolboxDiscovery: Error parsing Signifi Toolbox vending machine locations.", ex);
            }
        }
    }

    public class SignifiToolboxDrawer
    {
        public short CabinetId { get; set; }
        public int DrawerDimensions { get; set; }
        public short Rows { get; set; }
        public short Columns { get; set; }
        public short Position { get; set; }
        public short TotalCompartments { get; set; }
        public short[] A { get; set; }
        public short[] B { get; set; }
        public short[] C { get; set; }
        public short[] D { get; set; }
        public short[] E { get; set; }
        public short[] F { get; set; }
        public short[] G { get; set; }
        public short[] H { get; set; }

        /// <summary>
        /// True when Position is 1 to 11 inclusive and TotalCompartments equals the summed lengths
        /// of A to H: with 3 entries in A, 2 in B and the rest empty, TotalCompartments must be 5.
        /// A null array makes this throw instead of returning false.
        /// </summary>
        public bool IsValid =>
            Position >= 1 && Position <= 11 && TotalCompartments == A.Length + B.Length + C.Length + D.Length +
            E.Length + F.Length + G.Length + H.Length;

        /// <summary>
        /// A valid drawer with zero compartments, so all eight arrays are empty, but with a
        /// positive row and column count.
        /// </summary>
        public bool IsControlled => IsValid && TotalCompartments == 0 && Rows > 0 && Columns > 0;
    }
}
