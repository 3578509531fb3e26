namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Status of a stock location. Stored as int; 0 is the column default (enabled).
    /// </summary>
    public enum StockLocationStatus
    {
        Active = 0,
        Disabled = 1,
        NotWeighted = 2,
        Pickable = 3,
        Taught = 4,
        Serviceable = 5,
        Recreated = 6,
        Ok = 7,
        NotTaught = 8,
        NotReady = 9,
        NoTray = 10,
        New = 11,
        Inactive = 12,
        Enabled = Active,
        Deleted = 13,
    }
}
