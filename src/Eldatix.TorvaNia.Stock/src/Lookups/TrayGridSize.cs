namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Grid size of a tray, in millimetres.
    /// </summary>
    public enum TrayGridSize
    {
        Fifty = 50,
        TwentyFive = 25,
    }
}
