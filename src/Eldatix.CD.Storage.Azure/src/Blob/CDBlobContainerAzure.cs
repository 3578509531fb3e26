using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Blob;
using AzureCloudBlobContainer = Microsoft.WindowsAzure.Storage.Blob.CloudBlobContainer;

namespace Eldatix.CD.Storage.Blob
{
    /// <summary>
    /// Implementation wrapping Azure BlobContainer
    /// </summary>
    public sealed class CDBlobContainerAzure : ICDBlobContainer
    {
        /// <summary>
        /// Container operations pass null options and context, so the client defaults apply.
        /// CreateAsync and CreateIfNotExistsAsync map the access type before calling Azure. An
        /// unsupported CDBlobContainerPublicAccessType therefore throws
        /// InvalidEnumArgumentException directly, rather than returning a faulted task.
        /// </summary>
        private readonly AzureCloudBlobContainer _cloudBlobContainer;

        /// <summary>
        ///  Create a CDBlobContainer using the "cloudBlobContainer" constructor parameter as the represented Azure BlobContainer
        /// </summary>
        /// <param name="cloudBlobContainer"></param>
        public CDBlobContainerAzure(AzureCloudBlobContainer cloudBlobContainer)
        {
            _cloudBlobContainer = cloudBlobContainer;
        }

        /// <summary>
        /// Gets the container's name.
        /// </summary>
        public string Name => _cloudBlobContainer.Name;

        /// <summary>
        ///  Creates a container using a Task object to perform the operation asynchronously.
        /// </summary>
        /// <param name="accessType"></param>
        /// <param name="cancellationToken">A CancellationToken to observe while waiting for a task to complete.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public Task CreateAsync(CDBlobContainerPublicAccessType accessType, CancellationToken cancellationToken)
            => _cloudBlobContainer.CreateAsync(accessType.ToAzure(), null, null, cancellationToken).ToCDStorageException();

        /// <summary>
        /// Creates a container if the container does not already exist using a Task object to perform the operation asynchronously.
        /// </summary>
        /// <param name="accessType"></param>
        /// <param name="cancellationToken">A CancellationToken to observe while waiting for a task to complete.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public Task<bool> CreateIfNotExistsAsync(CDBlobContainerPublicAccessType accessType, CancellationToken cancellationToken)
            => _cloudBlobContainer.CreateIfNotExistsAsync(accessType.ToAzure(), null, null, cancellationToken).ToCDStorageException();

        /// <summary>
        /// Deletes the container using a Task object.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken to observe while waiting for a task to complete.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public Task DeleteAsync(CancellationToken cancellationToken)
            => _cloudBlobContainer.DeleteAsync(cancellationToken).ToCDStorageException();

        /// <summary>
        /// Deletes the container if it already exists using a Task object to perform the operation asynchronously.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken to observe while waiting for a task to complete.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public Task<bool> DeleteIfExistsAsync(CancellationToken cancellationToken)
            => _cloudBlobContainer.DeleteIfExistsAsync(cancellationToken).ToCDStorageException();

        /// <summary>
        /// Creates a BlobReference to the blob with "blobName"
        /// </summary>
        /// <param name="blobName"></param>
        /// <returns><see cref="CDBlobAzure"/></returns>
        public ICDBlob GetBlobReference(string blobName)
        {
            if(blobName == null)
                throw new ArgumentNullException(nameof(blobName));

            // The name is validated locally. Nothing is sent to the service, and the reference is
            // built whether or not such a blob exists.
            CDStorageNameValidator.ValidateBlobName(blobName);
            // Only append blobs are supported, which matches the listing filter below.
            return new CDBlobAzure(_cloudBlobContainer.GetAppendBlobReference(blobName));
        }

        /// <summary>
        ///  Returns a list of Azure CloudAppendBlobs as CDBlobs
        /// </summary>
        /// <param name="continuationToken"></param>
        /// <param name="maxResults"></param>
        /// <param name="flat"></param>
        /// <param name="prefix"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>Task operation that returns the blobs in this CDContainer</returns>
        public async Task<CDResultSegment<ICDBlob>> ListBlobsSegmentedAsync(CDStorageContinuationToken continuationToken,
            int? maxResults, bool flat, string prefix, CancellationToken cancellationToken)
        {
            // Despite its name, this holds the Azure form of the token. Null means the first page.
            var cdStorageContinuationToken = continuationToken.ToAzure();
            // With flat false, only the first level under prefix is returned, with directories as
            // separate entries. With flat true, every blob is listed. A null prefix means all
            // blobs.
            var result = await _cloudBlobContainer.ListBlobsSegmentedAsync(prefix, flat,
                    BlobListingDetails.None, maxResults, cdStorageContinuationToken, null, null, cancellationToken)
                .ToCDStorageException();

            // Anything that is not an append blob, such as a directory, block blob or page blob,
            // is dropped after the service has counted it toward maxResults. A page can therefore
            // be short or empty while a continuation token remains. For example, with maxResults
            // 10 and 4 directories among the first 10 entries, 6 blobs come back. Callers must
            // keep paging until the token is null.
            return new CDResultSegment<ICDBlob>(
                result.Results.OfType<Microsoft.WindowsAzure.Storage.Blob.CloudAppendBlob>().Select(i => new CDBlobAzure(i)),
                result.ContinuationToken.ToCDStorage());
        }

        /// <summary>
        /// Returns a Task&lt;Boolean&gt; that uses an asynchronous operation to determine whether this container exists.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken to observe while waiting for a task to complete.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public async Task<bool> ExistsAsync(CancellationToken cancellationToken) 
            =>  await _cloudBlobContainer.ExistsAsync(cancellationToken).ToCDStorageException();
    }
}
