namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// How an item coming back from service is restocked.
    /// </summary>
    public enum RestockFromService
    {
        Undefined = 0,
        New = 1,
        Used = 2,
        Refurbished = 3,
        Condemn = 4,
        AssignAndFailOnLevelBelow = 5,
        Calibrated = 6,
    }
}
