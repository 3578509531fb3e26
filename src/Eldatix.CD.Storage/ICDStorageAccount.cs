using Eldatix.CD.Storage.Blob;

namespace Eldatix.CD.Storage
{
    /// <summary>
    /// One storage account of a provider (Azure, file system or HTTP).
    /// </summary>
    public interface ICDStorageAccount
    {
        /// <summary>
        /// Returns a client for the blobs of this account.
        /// </summary>
        ICDBlobClient CreateBlobClient();
    }
}
