namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Status of a pick list.
    /// </summary>
    public enum PickListStatus
    {
        Active = 0,
        Inactive = 1,
        Expired = 2,
        Cancelled = 3,
        PartiallyPicked = 4,
        NotStarted = 5,
        Completed = 6,
        Closed = 7,
        Invalid = 8,
    }
}
