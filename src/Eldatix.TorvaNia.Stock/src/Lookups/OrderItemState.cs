namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Order state of an item.
    /// </summary>
    public enum OrderItemState
    {
        Ordered = 0,
        Due = 1,
        Overdue = 2,
    }
}
