using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.CD.Storage.Blob
{
    public interface ICDBlobContainer
    {
        string Name { get; }

        Task CreateAsync(CDBlobContainerPublicAccessType accessType = CDBlobContainerPublicAccessType.Off, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// This returns a bool, where CreateAsync returns nothing.
        /// </summary>
        Task<bool> CreateIfNotExistsAsync(CDBlobContainerPublicAccessType accessType = CDBlobContainerPublicAccessType.Off, CancellationToken cancellationToken = default(CancellationToken));

        Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<bool> DeleteIfExistsAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<bool> ExistsAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns a reference to a blob that may or may not exist. Sends no request.
        /// </summary>
        ICDBlob GetBlobReference(string blobName);

        /// <summary>
        /// Lists blobs one segment at a time: pass the returned continuation token back in for the
        /// next segment. Listing is flat by default, and maxResults null sets no limit here.
        /// </summary>
        Task<CDResultSegment<ICDBlob>> ListBlobsSegmentedAsync(
            CDStorageContinuationToken continuationToken = null,
            int? maxResults = null,
            bool flat = true,
            string prefix = null,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
