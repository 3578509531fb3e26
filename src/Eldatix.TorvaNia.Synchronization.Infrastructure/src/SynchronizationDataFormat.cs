namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    /// <summary>
    /// The wire format of a synchronization package. Diff is a package of the changes in a time
    /// range (the images download reads it); it is written and read as Json.
    /// </summary>
    public enum SynchronizationDataFormat
    {
        Json = 0,
        Bson = 1,
        Diff = 2
    }
}
