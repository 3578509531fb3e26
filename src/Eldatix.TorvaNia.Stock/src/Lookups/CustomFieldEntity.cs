namespace Eldatix.TorvaNia.Domain.Model.Lookups
{
    /// <summary>
    /// Entity a custom field belongs to.
    /// </summary>
    public enum CustomFieldEntity
    {
        Item = 0,
        Stock = 1,
        SerializedItemInstance = 2,
        StockItem = 3,
        Serialized = 4,
        Manufactured = 5,
        SerializedInstance = 6,
    }
}
