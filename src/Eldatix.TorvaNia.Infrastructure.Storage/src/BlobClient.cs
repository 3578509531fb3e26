/*
 * Implements IBlobClient directly on the classic Azure Storage SDK: each operation parses the
 * stored connection string, gets a container through GetContainer, and then works on a blob
 * reference in it. Most methods create the container when it is missing; ListAllBlobs never does,
 * and the methods with a create flag leave it to the caller. ListAllBlobsAsync and
 * DownloadTextAsync run their synchronous twins on the calling thread and return an
 * already-completed task. Overloads that take a folder build the name with ComposedBlobName, which
 * sanitizes only when a folder is given. The connection string is the only state the methods
 * share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Eldatix.CD.Storage.Blob;

namespace Eldatix.TorvaNia.Infrastructure.Storage
{
    internal class BlobClient : IBlobClient
    {
        /// <summary>
        /// Connection string, parsed again on every GetContainer call; no account or client object
        /// is kept between calls.
        /// </summary>
        private readonly string _cnn;

        public BlobClient(string cnn)
        {
            _cnn = cnn;
        }

        /// <summary>
        /// Hierarchical listing under prefix, so virtual folders come back as directory items and
        /// OfType&lt;CloudBlob&gt; drops them. A missing container yields an empty array and is not
        /// created.
        /// </summary>
        public BlobInfo[] ListAllBlobs(string containerName, string prefix, CancellationToken cancelToken = default)
        {
            // Get a reference to a container named in appropriate record
            var container = this.GetContainer(containerName, false);

            // check if container exist
            if (!container.Exists())
            {
                return new BlobInfo[] { };
            }

            //List all blobs
            var items = container.ListBlobs(prefix, false).OfType<CloudBlob>().Select(GetInfo);

            // Return all active items
            return items.ToArray();
        }

        /// <summary>
        /// Runs the synchronous listing on the calling thread and wraps its result in a completed
        /// task.
        /// </summary>
        public Task<BlobInfo[]> ListAllBlobsAsync(string containerName, string prefix, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(ListAllBlobs(containerName, prefix, cancellationToken));
        }

        /// <summary>
        /// Unlike ListAllBlobs, this creates the container if missing, and with no prefix and
        /// hierarchical listing it returns only the top-level virtual folders.
        /// </summary>
        public CloudBlobDirectory[] ListAllBlobDirectories(string containerName)
        {
            var container = this.GetContainer(containerName, true);

            // get all directories in container
            var items = container.ListBlobs().OfType<CloudBlobDirectory>();

            // Return all active items
            return items.ToArray();
        }

        /// <summary>
        /// Writes the string as a block blob under blobName exactly as given, with no sanitizing.
        /// </summary>
        public void UploadText(string blobName, string containerName, string data)
        {
            var container = GetContainer(containerName);
            var blockBlob = container.GetBlockBlobReference(blobName);
            blockBlob.UploadText(data);
        }

        /// <summary>
        /// Runs DownloadText synchronously and returns its result in a completed task.
        /// </summary>
        public Task<string> DownloadTextAsync(string blobName, string containerName)
        {
            return Task.FromResult(DownloadText(blobName, containerName));
        }

        public string DownloadText(string blobName, string containerName)
        {
            var container = GetContainer(containerName);
            var blockBlob = container.GetBlockBlobReference(blobName);
            return blockBlob.DownloadText();
        }

        /// <summary>
        /// The container is created if missing, then emptied; the listing is flat, so each item is
        /// a blob and the cast to CloudBlob inside the loop holds.
        /// </summary>
        public void CleanBlobs(string containerName)
        {
            // Deletes all blobs, including those in virtual folders, concurrently, so the deletion order is not defined.
            Parallel.ForEach(GetContainer(containerName).ListBlobs(null, true), x =>
            {
                ((CloudBlob)x).Delete();
            });
        }

        /// <summary>
        /// Builds "customerId.date.container/blob" from the current UTC date, e.g. 42, "docs" and
        /// "a.txt" give "42.", the date as yyyy-MM-dd, then ".docs/a.txt".
        /// </summary>
        private string GetBackupBlobName(int customerId, string sourceContainerName, string sourceBlobName)
        {
            return $"{customerId}.{DateTimeOffset.UtcNow:yyyy-MM-dd}.{sourceContainerName}/{sourceBlobName}";
        }

        /// <summary>
        /// Deletes the block blob under the name as given, without sanitizing; the container is
        /// created first if absent.
        /// </summary>
        public void DeleteBlob(string blobName, string containerName)
        {
            var container = this.GetContainer(containerName);
            var blockBlob = container.GetBlockBlobReference(blobName);
            blockBlob.Delete();
        }

        /// <summary>
        /// The result is true whenever the await completes; a delete that fails ends the task with
        /// the SDK's exception rather than returning false.
        /// </summary>
        public async Task<bool> DeleteBlobAsync(string blobName, string containerName, bool createContainerIfNotExists = true)
        {
            var container = GetContainer(containerName, createContainerIfNotExists);
            var blockBlob = container.GetBlockBlobReference(blobName);
            await blockBlob.DeleteAsync();
            return true;
        }

        /// <summary>
        /// Deletes each block blob whose LastModified is set and at or before the cutoff; blobs
        /// with no LastModified are kept. The listing is flat and is materialized before any
        /// delete, so deletions never run during enumeration.
        /// </summary>
        public void DeleteBlobsLastModifiedBefore(string containerName, DateTimeOffset deleteOlderThan)
        {
            var container = GetContainer(containerName);
            if (container == null)
                return;

            var blobs = container.ListBlobs(blobListingDetails: BlobListingDetails.Snapshots | BlobListingDetails.Metadata | BlobListingDetails.UncommittedBlobs | BlobListingDetails.Copy, useFlatBlobListing: true).ToArray();
            // Post-decrement in the condition makes the body see Length-1 down to 0; for three
            // blobs it visits 2, 1, 0.
            for (int i = blobs.Length; i-- > 0; )
            {
                // Page and append blobs give null from the cast and are skipped.
                var blockBlob = blobs[i] as CloudBlockBlob;
                if (blockBlob != null)
                {
                    if (blockBlob.Properties.LastModified.HasValue)
                    {
                        // Inclusive cutoff: a blob modified exactly at deleteOlderThan is deleted.
                        if (blockBlob.Properties.LastModified.Value <= deleteOlderThan)
                        {
                            blockBlob.Delete();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With a null folder ComposedBlobName returns blobName unchanged, so this name is not
        /// sanitized.
        /// </summary>
        public void UploadBytes(string blobName, string containerName, byte[] data)
        {
            UploadBytes(null, blobName, containerName, data);
        }

        /// <summary>
        /// With a non-empty folder both parts are sanitized and joined by "/", e.g. folder "my
        /// docs" and name "a b.pdf" give "my_docs/a_b.pdf".
        /// </summary>
        public void UploadBytes(string blobFolder, string blobName, string containerName, byte[] data)
        {
            var container = GetContainer(containerName);
            var blockBlob = container.GetBlockBlobReference(ComposedBlobName(blobFolder, blobName));

            // The read-only MemoryStream wraps the caller's array rather than copying it and is
            // disposed once the upload returns.
            using (var ms = new MemoryStream(data, false))
            {
                blockBlob.UploadFromStream(ms);
            }
        }

        /// <summary>
        /// Returns the SDK upload task directly; data is read from its current position, is not
        /// disposed here, and must stay open until the task completes.
        /// </summary>
        public Task UploadStreamAsync(string blobName, string containerName, Stream data, CancellationToken cancelToken = default)
        {
            var container = GetContainer(containerName);
            var blob = container.GetBlockBlobReference(blobName);
            return blob.UploadFromStreamAsync(data, cancelToken);
        }

        /// <summary>
        /// The returned read stream belongs to the caller, who must dispose it.
        /// </summary>
        public async Task<Stream> GetStreamAsync(string blobName, string containerName, bool createContainerIfNotExist = true)
        {
            var container = GetContainer(containerName, createContainerIfNotExist);
            var blob = container.GetBlockBlobReference(blobName);
            return await blob.OpenReadAsync();
        }

        /// <summary>
        /// The returned write stream belongs to the caller, who must dispose it.
        /// </summary>
        public async Task<Stream> GetUploadStreamAsync(string blobName, string containerName, bool createContainerIfNotExist = true)
        {
            var container = GetContainer(containerName, createContainerIfNotExist);
            var blob = container.GetBlockBlobReference(blobName);
            return await blob.OpenWriteAsync();
        }

        /// <summary>
        /// Buffers the whole blob into a MemoryStream, so memory use grows with blob size; the name
        /// is used as given.
        /// </summary>
        public async Task<BlobDownloadModel> DownloadToStream(string blobName, string containerName, bool checkBlobName = true, CancellationToken cancelToken = default)
        {
            var container_ = GetContainer(containerName);
            var blockBlob = container_.GetBlockBlobReference(blobName);
            var stream = new MemoryStream();
            await blockBlob.DownloadToStreamAsync(stream, cancelToken);
            stream.Position = 0;

            // get file name
            var fileNameIndex = blockBlob.Name.LastIndexOf('/');
            // Keeps the text after the last '/': "a/b/c.txt" has it at index 3, so Substring(4,
            // 9-3-1) gives "c.txt"; with no '/' the index is -1 and the whole name is kept.
            var fileName = blockBlob.Name.Substring(fileNameIndex + 1, blockBlob.Name.Length - fileNameIndex - 1);

            // BlobStream is rewound, so the caller reads it from the start.
            return new BlobDownloadModel
            {
                BlobStream = stream,
                BlobFileName = fileName,
                BlobLength = blockBlob.Properties.Length,
                BlobContentType = blockBlob.Properties.ContentType,
                BlobLastModified = blockBlob.Properties.LastModified
            };
        }

        /// <summary>
        /// FetchAttributes fills Properties.Length first, so the buffer is sized exactly before the
        /// download writes into it from offset 0.
        /// </summary>
        public byte[] DownloadBytes(string blobFolder, string blobName, string containerName)
        {
            var container = GetContainer(containerName);
            var blockBlob = container.GetBlockBlobReference(ComposedBlobName(blobFolder, blobName));
            blockBlob.FetchAttributes();

            var bytes = new byte[blockBlob.Properties.Length];
            blockBlob.DownloadToByteArray(bytes, 0);
            return bytes;
        }

        /// <summary>
        /// Null folder, so the name is used unsanitized.
        /// </summary>
        public byte[] DownloadBytes(string blobName, string containerName)
        {
            return DownloadBytes(null, blobName, containerName);
        }

        /// <summary>
        /// Helper method used to gain a reference to a container
        /// </summary>
        /// <param name="containerName"></param>
        /// <param name="createIfNotExists"></param>
        /// <returns></returns>
        private CloudBlobContainer GetContainer(string containerName, bool createIfNotExists = true)
        {
            // A malformed connection string throws here, on every call that needs a container.
            var account = CloudStorageAccount.Parse(_cnn);

            var client = account.CreateCloudBlobClient();

            var container = client.GetContainerReference(containerName);

            if (createIfNotExists)
            {
                // When enabled, this costs a service request on every call.
                container.CreateIfNotExists();
            }
            return container;
        }

        /// <summary>
        /// Helper method used for converting a <see cref="CloudBlob"/> instance into a 
        /// <see cref="BlobInfo"/> instance containing details about the blob
        /// </summary>
        /// <param name="blob">Reference to the blob to describe</param>
        /// <returns></returns>
        private static BlobInfo GetInfo(IListBlobItem blob)
        {
            // Non-blob items map to null; ListAllBlobs filters to CloudBlob first, so it never
            // sees null from here.
            if (blob is CloudBlob)
            {
                var cb = blob as CloudBlob;
                // Uri holds only the path part of the blob address, without scheme or host.
                return new BlobInfo()
                {
                    Name = cb.Name,
                    Uri = cb.Uri.AbsolutePath,
                    LastModified = cb.Properties.LastModified
                };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Without a folder the name is returned as given; only the folder form sanitizes.
        /// </summary>
        private string ComposedBlobName(string folder, string blobName)
        {
            if (string.IsNullOrEmpty(folder))
                return blobName;
            else
                return SanitizeBlobName(folder) + "/" + SanitizeBlobName(blobName);
        }

        /// <summary>
        /// Matches any character other than ASCII letters, digits, '.', '_' and '-'.
        /// </summary>
        private static readonly Regex SanitizeBlobNameRegEx = new Regex("[^a-zA-Z0-9\\._\\-]");

        /// <summary>
        /// Each disallowed character, '/' included, becomes '_', then leading and trailing
        /// underscores are trimmed: " report (1).pdf" becomes "_report__1_.pdf" and then
        /// "report__1_.pdf". Null or empty is returned unchanged.
        /// </summary>
        public string SanitizeBlobName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            else
                return SanitizeBlobNameRegEx.Replace(name, "_").Trim('_');
        }
    }
}
