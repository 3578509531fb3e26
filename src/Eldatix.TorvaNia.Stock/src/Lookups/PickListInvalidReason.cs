namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Why a pick list cannot be used; the reasons combine as flags, 0 meaning none.
    /// </summary>
    [System.Flags]
    public enum PickListInvalidReason
    {
        None = 0,
        MissingOrMismatchedCostAllocation = 1,
        MissingOrMismatchedDevice = 2,
    }
}
