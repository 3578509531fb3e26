using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Blob;
using AzureAccessCondition = Microsoft.WindowsAzure.Storage.AccessCondition;
using AzureCloudAppendBlob = Microsoft.WindowsAzure.Storage.Blob.CloudAppendBlob;

namespace Eldatix.CD.Storage.Blob
{
    /// <summary>
    /// Implementation wrapping Azure CloudAppendBlob
    /// </summary>
    public sealed class CDBlobAzure : ICDBlob
    {
        /// <summary>
        /// Every Azure call below passes null request options and operation context, so the client
        /// defaults apply. A null CDAccessCondition reaches Azure as no condition. Async results go
        /// through ToCDStorageException. The streams from OpenReadAsync and OpenWriteAsync are also
        /// wrapped in CDStorageAzureExceptionMappingStream, so failures while opening and during
        /// later reads or writes both surface as CDStorageException. DeleteSnapshotsOption.None
        /// deletes only the base blob, so the service refuses a blob that still has snapshots.
        /// </summary>
        private readonly AzureCloudAppendBlob _cloudAppendBlob;

        /// <summary>
        /// Create a CDBlob using the "cloudAppendBlob" constructor parameter as the represented Azure CloudAppendBlob
        /// object.
        /// </summary>
        /// <param name="cloudAppendBlob"></param>
        public CDBlobAzure(AzureCloudAppendBlob cloudAppendBlob)
        {
            // All members share this one reference. Properties returns a fresh view over its
            // properties, which only FetchAttributesAsync or a listing fills. A reference from
            // GetBlobReference holds no service values until fetched. With createNew true,
            // OpenWriteAsync creates the append blob before writing; with false, it appends to a
            // blob that must already exist.
            _cloudAppendBlob = cloudAppendBlob;
        }

        /// <summary>
        ///  Gets the blob's name.
        /// </summary>
        public string Name => _cloudAppendBlob.Name;

        /// <summary>
        /// Gets the blob type
        /// </summary>
        /// <remarks>
        /// This implementation always returns CDBlobType.AppendBlob
        /// </remarks>
        public CDBlobType BlobType => CDBlobType.AppendBlob;

        /// <summary>
        ///  Gets the blob's properties.
        /// </summary>
        /// <returns><see cref="ICDBlobProperties"/></returns>
        public ICDBlobProperties Properties => new AzureCDBlobProperties(_cloudAppendBlob.Properties);

        /// <summary>
        /// Populates a blob's properties and metadata using a Task object to perform the operation asynchronously.
        /// </summary>
        /// <param name="accessCondition"></param>
        /// <param name="cancellationToken">A CancellationToken to observe while waiting for a task to complete.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public Task FetchAttributesAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken) 
            => _cloudAppendBlob.FetchAttributesAsync(accessCondition?.ToAzure(), null, null, cancellationToken).ToCDStorageException();

        /// <summary>
        /// Returns a Task&lt;Boolean&gt; that uses an asynchronous operation to determine whether the blob exists.
        /// </summary>
        /// <param name="cancellationToken">A CancellationToken to observe while waiting for a task to complete.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public Task<bool> ExistsAsync(CancellationToken cancellationToken) 
            => _cloudAppendBlob.ExistsAsync(cancellationToken).ToCDStorageException();

        /// <summary>
        /// Marks the specified blob or snapshot for deletion. The blob is later deleted during garbage collection.
        /// </summary>
        /// <param name="accessCondition"></param>
        /// <param name="cancellationToken">A CancellationToken to observe while waiting for a task to complete.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public Task DeleteAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken) 
            => _cloudAppendBlob.DeleteAsync(DeleteSnapshotsOption.None, accessCondition?.ToAzure(), null, null, cancellationToken).ToCDStorageException();

        /// <summary>
        /// Deletes the blob or blob snapshot if it exists.
        /// </summary>
        /// <param name="accessCondition"></param>
        /// <param name="cancellationToken">A CancellationToken to observe while waiting for a task to complete.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public Task<bool> DeleteIfExistsAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken) 
            => _cloudAppendBlob.DeleteIfExistsAsync(DeleteSnapshotsOption.None, accessCondition?.ToAzure(), null, null, cancellationToken).ToCDStorageException();

        /// <summary>
        ///  Opens a stream for reading from the blob.
        /// </summary>
        /// <param name="accessCondition"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>A task representing an asynchronous operation that opens a stream for reading from a blob.</returns>
        public async Task<Stream> OpenReadAsync(CDAccessCondition accessCondition, CancellationToken cancellationToken) 
            => new CDStorageAzureExceptionMappingStream(await _cloudAppendBlob.OpenReadAsync(accessCondition?.ToAzure(), null, null, cancellationToken).ToCDStorageException());

        /// <summary>
        /// Opens a stream for writing to the blob.
        /// </summary>
        /// <param name="createNew"></param>
        /// <param name="accessCondition"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>A task representing an asynchronous operation that opens a stream for writing to the blob.</returns>
        public async Task<Stream> OpenWriteAsync(bool createNew, CDAccessCondition accessCondition, CancellationToken cancellationToken) 
            => new CDStorageAzureExceptionMappingStream(await _cloudAppendBlob.OpenWriteAsync(createNew, accessCondition?.ToAzure(), null, null, cancellationToken).ToCDStorageException());
    }
}
