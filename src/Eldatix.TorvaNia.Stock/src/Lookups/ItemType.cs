namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Item type. Stored as int: 1 consumable, 2 durable (see the migrations).
    /// </summary>
    public enum ItemType
    {
        Consumable = 1,
        Durable = 2,
        Tool = 3,
        Spare = 4,
        Retail = 5,
        Asset = 6,
        SparePart = 7,
        Item = 8,
        Assembly = 9,
        Serialized = 10,
        Inventory = 11,
        Insert = 12,
    }
}
