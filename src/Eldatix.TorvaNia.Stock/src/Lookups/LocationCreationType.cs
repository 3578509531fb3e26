namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// How a stock location was created.
    /// </summary>
    public enum LocationCreationType
    {
        User = 0,
        Auto = 1,
        Child = 2,
        Lookups = 3,
    }
}
