namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    /// <summary>
    /// The wire format of a synchronization package. The package readers and writers of
    /// SynchronizationExtension handle Json and Bson; for any other value they read and write nothing.
    /// </summary>
    public enum SynchronizationDataFormat
    {
        Json = 0,
        Bson = 1,
        Diff = 2
    }
}
