namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Availability of an item for a pick from a pick list. No caller names a member; the lookups list it by its names.
    /// </summary>
    public enum PickAvailabilityState
    {

    }
}
