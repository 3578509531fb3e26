namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// How a device synchronizes.
    /// </summary>
    public enum SynchronizationType
    {
        Standard = 0,
        Dynamic = 1,
        Manual = 2,
        Push = 3,
        Pull = 4,
    }
}
