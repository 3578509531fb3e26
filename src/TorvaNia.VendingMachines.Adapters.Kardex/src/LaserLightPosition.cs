namespace TorvaNia.VendingMachines.Adapters.Kardex
{
    /// <summary>
    /// Laser pointer coordinates on a tray (LIGHTX/LIGHTY of the JMIF telegram).
    /// </summary>
    public class LaserLightPosition
    {
        public static LaserLightPosition Empty => new LaserLightPosition();

        public int LightX { get; set; }
        public int LightY { get; set; }
    }
}
