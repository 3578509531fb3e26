namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// The stock status of an item in the assignment reports (a "warning" quantity state is shown
    /// as Critical).
    /// </summary>
    public enum ItemStockStatus
    {
        Ok = 0,
        Critical = 1,
        Alert = 2,
        Warning = 3,
    }
}
