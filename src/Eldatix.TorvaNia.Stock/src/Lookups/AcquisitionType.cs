namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Business type of an item action; the events store it by name (AcquisitionType).
    /// </summary>
    public enum AcquisitionType
    {
        Purchase,
        Usage,
        Service,
    }
}
