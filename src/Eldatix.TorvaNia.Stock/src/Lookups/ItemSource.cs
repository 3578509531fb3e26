namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Where an item came from. Callers compare with &lt; and &gt;= External, so local sources come first.
    /// </summary>
    public enum ItemSource
    {
        Synthetic = 0,
        Notification = 1,
        Import = 2,
        External = 3,
        ImportedFromExternalSystem = 4,
    }
}
