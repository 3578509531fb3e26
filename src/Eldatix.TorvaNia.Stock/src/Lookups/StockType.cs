namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Type of a stock.
    /// </summary>
    public enum StockType
    {
        Normal = 0,
        Central = 1,
        Satellite = 2,
        Storage = 3,
        Vending = 4,
        Rotable = 5,
        Default = Normal,
        AccessControl = 6,
        Warehouse = 7,
        Crib = 8,
    }
}
