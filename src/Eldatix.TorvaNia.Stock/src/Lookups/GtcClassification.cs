namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// The values offered for an item's GTC classification (the item keeps the name as text).
    /// </summary>
    public enum GtcClassification
    {
        NotSet = 0,
        Undefined = 1,
    }
}
