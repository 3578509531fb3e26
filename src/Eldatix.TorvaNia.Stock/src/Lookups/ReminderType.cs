namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// When an inventory reminder is given.
    /// </summary>
    public enum ReminderType
    {
        Undefined = 0,
        TimeInterval = 1,
        PerYear = 2,
    }
}
