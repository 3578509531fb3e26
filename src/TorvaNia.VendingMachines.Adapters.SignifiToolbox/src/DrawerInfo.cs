using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Definitions;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox
{
    /// <summary>
    /// One drawer of a cabinet: found by discovery (compartments per row A-H) or a configured
    /// placeholder.
    /// </summary>
    internal class DrawerInfo
    {
        public bool IsDiscovered { get; set; }

        public short CabinetId { get; set; }

        public short Position { get; set; }

        public DrawerDimensions DrawerDimensions { get; set; }

        public short Rows { get; set; }

        public short Columns { get; set; }

        public short TotalCompartments { get; set; }

        /// <summary>
        /// A configured drawer without compartments (one 1x1 field) opens as a whole.
        /// </summary>
        public bool IsControlled => !IsDiscovered && TotalCompartments == 0 && Rows == 1 && Columns == 1;

        public short[] A { get; set; } = new short[0];
        public short[] B { get; set; } = new short[0];
        public short[] C { get; set; } = new short[0];
        public short[] D { get; set; } = new short[0];
        public short[] E { get; set; } = new short[0];
        public short[] F { get; set; } = new short[0];
        public short[] G { get; set; } = new short[0];
        public short[] H { get; set; } = new short[0];
    }
}
