namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Availability of a serialized instance.
    /// </summary>
    public enum AvailabilityState
    {
        Available = 0,
        Allocated = 1,
        Restricted = 2,
        Removed = 3,
        InAssembly = 4,
        InDevice = 5,
        InProduction = 6,
        InService = 7,
    }
}
