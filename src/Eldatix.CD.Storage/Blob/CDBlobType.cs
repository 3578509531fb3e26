namespace Eldatix.CD.Storage.Blob
{
    /// <summary>
    /// Exposed through ICDBlob.BlobType; BlockBlob is 0 and AppendBlob 1.
    /// </summary>
    public enum CDBlobType
    {
        BlockBlob,
        AppendBlob,
    }
}
