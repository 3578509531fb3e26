namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// What identifies an item while picking. Stored by name.
    /// </summary>
    public enum ItemIdentification
    {
        ItemId = 0,
        ItemName = 1,
        RFID = 2,
        BarCode = 3,
    }
}
