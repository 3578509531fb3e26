namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Kind of inventory.
    /// </summary>
    public enum InventoryType
    {
        Standard = 0,
        Full = 1,
        Cycle = 2,
        Micro = 3,
        Common = 4,
    }
}
