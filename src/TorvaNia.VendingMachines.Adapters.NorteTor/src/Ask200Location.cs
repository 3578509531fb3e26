/*
 * Holds one box position as mapped by AccessDb.GetLocations from the positions table.
 */
namespace TorvaNia.VendingMachines.Adapters.NorteTor
{
    public class Ask200Location
    {
        public string Name { get;  set; }
        public string PositionCode { get; set; }
        public double AxisX { get; set; }
        public double AxisY { get; set; }
        public double PositionWidth { get; set; }
        public double PositionDepth { get; set; }
    }
}
