namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Stock state of an item against its order point.
    /// </summary>
    public enum ItemQuantityState
    {
        HasInventory = 0,
        AtOrderPoint = 1,
        OutOfStock = 2,
    }
}
