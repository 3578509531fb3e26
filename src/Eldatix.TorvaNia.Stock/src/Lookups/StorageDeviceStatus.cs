namespace Eldatix.TorvaNia.Stock.Lookups
{
    /// <summary>
    /// Status of a storage device.
    /// </summary>
    public enum StorageDeviceStatus
    {
        New = 0,
        Released = 1,
        Active = 2,
        Inactive = 3,
        Assigned = 4,
    }
}
