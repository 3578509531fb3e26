namespace Eldatix.CD.Storage.Blob
{
    /// <summary>
    /// Off: no anonymous access. Blob: anonymous read of blobs.
    /// </summary>
    public enum CDBlobContainerPublicAccessType
    {
        Off,
        Blob,
    }
}
