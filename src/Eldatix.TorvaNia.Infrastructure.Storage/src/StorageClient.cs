/*
 * Implements IBlobClient over the injected ICDBlobClient, so the same calls work on whichever
 * storage account StorageManager configured. Every operation first gets a container through
 * GetContainer or GetContainerAsync, which can create it, then works on a blob reference whose
 * name goes through SanitizeBlobName in most methods. Synchronous members block on the async API
 * with Result or Wait, while several async members await with ConfigureAwait(false). Text is
 * carried as UTF-8 through the byte helpers, and clearing a container is built from a full listing
 * followed by one delete per blob.
 */
using Eldatix.CD.Storage;
using Eldatix.CD.Storage.Blob;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Infrastructure.Storage
{
    internal class StorageClient : IBlobClient
    {
        /// <summary>
        /// One client shared by every call; StorageModule registers both it and this class as
        /// single instances.
        /// </summary>
        private readonly ICDBlobClient _client;

        public StorageClient(ICDBlobClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Encodes as UTF-8 and goes through ComposedBlobName, so the stored name is sanitized,
        /// e.g. "a b.txt" is stored as "a_b.txt".
        /// </summary>
        public void UploadText(string blobName, string containerName, string data)
        {
            UploadBytes(null, blobName, containerName, Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// Decodes the bytes as UTF-8 after a blocking download.
        /// </summary>
        public string DownloadText(string blobName, string containerName)
        {
            return Encoding.UTF8.GetString(DownloadBytes(blobName, containerName));
        }

        /// <summary>
        /// Uses the private async path, so no thread is blocked while the blob is read.
        /// </summary>
        public async Task<string> DownloadTextAsync(string blobName, string containerName)
        {
            return Encoding.UTF8.GetString(await DownloadBytesAsync(null, blobName, containerName).ConfigureAwait(continueOnCapturedContext: false));
        }

        public void UploadBytes(string blobName, string containerName, byte[] data)
        {
            UploadBytes(null, blobName, containerName, data);
        }

        /// <summary>
        /// The container is created if missing; with a folder the name becomes "folder/name", both
        /// parts sanitized.
        /// </summary>
        public void UploadBytes(string blobFolder, string blobName, string containerName, byte[] data)
        {
            var container = GetContainer(containerName);

            //Write the bytes to the blob
            using (var stream = container.GetBlobReference(ComposedBlobName(blobFolder, blobName)).OpenWriteAsync().Result)
            using (var memoryStream = new MemoryStream(data))
            {
                memoryStream.CopyTo(stream);
            }
        }

        /// <summary>
        /// Copies the whole blob into memory and returns a new array holding its content.
        /// </summary>
        public byte[] DownloadBytes(string blobFolder, string blobName, string containerName)
        {
            var container = GetContainer(containerName);

            using (var stream = container.GetBlobReference(ComposedBlobName(blobFolder, blobName)).OpenReadAsync().Result)
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Non-blocking form of DownloadBytes; it backs DownloadTextAsync.
        /// </summary>
        private async Task<byte[]> DownloadBytesAsync(string blobFolder, string blobName, string containerName)
        {
            var container = await GetContainerAsync(containerName).ConfigureAwait(continueOnCapturedContext: false);

            using (var stream = await container.GetBlobReference(ComposedBlobName(blobFolder, blobName)).OpenReadAsync().ConfigureAwait(continueOnCapturedContext: false))
            using (var memoryStream = new MemoryStream())
            {
                await stream.CopyToAsync(memoryStream).ConfigureAwait(continueOnCapturedContext: false);
                return memoryStream.ToArray();
            }
        }

        public byte[] DownloadBytes(string blobName, string containerName)
        {
            return DownloadBytes(null, blobName, containerName);
        }


        /// <summary>
        /// The name is sanitized, so "a/b.txt" is looked up as "a_b.txt"; the caller owns the
        /// returned stream.
        /// </summary>
        public async Task<Stream> GetStreamAsync(string blobName, string containerName, bool createContainerIfNotExist = true)
        {
            var container = await GetContainerAsync(containerName, createContainerIfNotExist).ConfigureAwait(continueOnCapturedContext: false);
            var blob = container.GetBlobReference(SanitizeBlobName(blobName));
            return await blob.OpenReadAsync().ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Same naming rule as GetStreamAsync; the caller owns and must dispose the returned write
        /// stream.
        /// </summary>
        public async Task<Stream> GetUploadStreamAsync(string blobName, string containerName, bool createContainerIfNotExist = true)
        {
            var container = await GetContainerAsync(containerName, createContainerIfNotExist).ConfigureAwait(continueOnCapturedContext: false);
            var blob = container.GetBlobReference(SanitizeBlobName(blobName));
            return await blob.OpenWriteAsync().ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// With checkBlobName false the name is used as given, so names holding '/' can be reached.
        /// Attributes are fetched first so content type, length and last-modified are filled; the
        /// stream is opened, not buffered, and belongs to the caller.
        /// </summary>
        public async Task<BlobDownloadModel> DownloadToStream(string blobName, string containerName, bool checkBlobName = true, CancellationToken cancelToken = default)
        {
            var sanitizedBlobName = checkBlobName ? SanitizeBlobName(blobName) : blobName;
            var container = GetContainer(containerName);
            var blob = container.GetBlobReference(sanitizedBlobName);
            await blob.FetchAttributesAsync(cancellationToken: cancelToken);

            var stream = await blob.OpenReadAsync(cancellationToken: cancelToken);

            // get file name
            var fileNameIndex = blob.Name.LastIndexOf('/');
            // Same rule as elsewhere: "a/b/c.txt" gives "c.txt", and a name without '/' is kept
            // whole.
            var fileName = blob.Name.Substring(fileNameIndex + 1, blob.Name.Length - fileNameIndex - 1);

            return new BlobDownloadModel
            {
                BlobStream = stream,
                BlobContentType = blob.Properties.ContentType,
                BlobLength = blob.Properties.ContentLength,
                BlobFileName = fileName,
                BlobLastModified = blob.Properties.LastModified
            };
        }

        /// <summary>
        /// Copies from data's current position into the blob; the using declaration disposes the
        /// blob stream when the method ends, after the copy, while data stays open for the caller.
        /// </summary>
        public async Task UploadStreamAsync(string blobName, string containerName, Stream data, CancellationToken cancelToken = default)
        {
            var container = GetContainer(containerName);
            using var stream = await container.GetBlobReference(SanitizeBlobName(blobName)).OpenWriteAsync(cancellationToken: cancelToken);
            await data.CopyToAsync(stream);
        }

        /// <summary>
        /// Pages through the listing: each segment's continuation token feeds the next request
        /// until the service returns null. Each blob gets its own FetchAttributes call so
        /// LastModified is filled, and Uri holds the blob name. A missing container yields an empty
        /// array and is not created.
        /// </summary>
        public async Task<BlobInfo[]> ListAllBlobsAsync(string containerName, string prefix, CancellationToken cancellationToken = default)
        {
            var container = await GetContainerAsync(containerName, false).ConfigureAwait(continueOnCapturedContext: false);
            // check if container exist
            if (!await container.ExistsAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
            {
                return Array.Empty<BlobInfo>();
            }

            var bb = new List<BlobInfo>();
            CDStorageContinuationToken token = null;
            do
            {
                var res = await container.ListBlobsSegmentedAsync(token, prefix: prefix, cancellationToken: cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                foreach (ICDBlob blob in res.Results)
                {
                    await blob.FetchAttributesAsync(cancellationToken: cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                    bb.Add(new BlobInfo
                    {
                        LastModified = blob.Properties.LastModified,
                        Name = blob.Name,
                        Uri = blob.Name
                    });
                }

                token = res.ContinuationToken;
            }
            while (token != null);

            return bb.ToArray();
        }

        /// <summary>
        /// Blocking form of ListAllBlobsAsync with the same paging and per-blob attribute fetch;
        /// each Result or Wait throws failures wrapped in AggregateException.
        /// </summary>
        public BlobInfo[] ListAllBlobs(string containerName, string prefix, CancellationToken cancelToken = default)
        {
            // Get a reference to a container named in appropriate record
            var container = this.GetContainer(containerName, false);

            // check if container exist
            if (!container.ExistsAsync().Result)
            {
                return new BlobInfo[] { };
            }

            var bb = new List<BlobInfo>();
            CDStorageContinuationToken token = null;
            do
            {
                var res = container.ListBlobsSegmentedAsync(token, prefix: prefix, cancellationToken: cancelToken).Result;

                foreach (ICDBlob blob in res.Results)
                {
                    blob.FetchAttributesAsync(cancellationToken: cancelToken).Wait();
                    bb.Add(new BlobInfo
                    {
                        LastModified = blob.Properties.LastModified,
                        Name = blob.Name,
                        Uri = blob.Name
                    });
                }

                token = res.ContinuationToken;
            }
            while (token != null);
            return bb.ToArray();
        }

        /// <summary>
        /// True only when a blob existed under the sanitized name and was deleted; the container is
        /// created first unless the flag is false.
        /// </summary>
        public async Task<bool> DeleteBlobAsync(string blobName, string containerName, bool createContainerIfNotExists = true)
        {
            var container = await GetContainerAsync(containerName, createContainerIfNotExists).ConfigureAwait(continueOnCapturedContext: false);
            var blockBlob = container.GetBlobReference(SanitizeBlobName(blobName));
            return await blockBlob.DeleteIfExistsAsync().ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// A missing blob is not an error here, since the delete-if-exists result is discarded.
        /// </summary>
        public void DeleteBlob(string blobName, string containerName)
        {
            var container = GetContainer(containerName);
            var blockBlob = container.GetBlobReference(SanitizeBlobName(blobName));
            blockBlob.DeleteIfExistsAsync().Wait();
        }

        /// <summary>
        /// With DateTimeOffset.MaxValue as cutoff, every blob whose LastModified is set and earlier
        /// than that value is deleted.
        /// </summary>
        public void CleanBlobs(string containerName)
        {
            DeleteBlobsLastModifiedBefore(containerName, DateTimeOffset.MaxValue);
        }

        /// <summary>
        /// Listing and deleting are separate steps, so blobs added after the listing are not
        /// touched. The listed names are used as stored, without sanitizing, so each delete targets
        /// exactly the listed blob.
        /// </summary>
        public void DeleteBlobsLastModifiedBefore(string containerName, DateTimeOffset deleteOlderThan)
        {
            var allBlobs = ListAllBlobs(containerName, null);
            // A missing container already made the listing empty, and false avoids creating it
            // now.
            var container = GetContainer(containerName, false);
            foreach (var blob in allBlobs)
            {
                // Exclusive cutoff: a blob modified exactly at deleteOlderThan is kept, and a null
                // LastModified compares as false, so that blob is kept too.
                if (blob.LastModified < deleteOlderThan)
                {
                    container.GetBlobReference(blob.Name).DeleteIfExistsAsync().Wait();
                }
            }
        }


        /// <summary>
        /// Helper method used to gain a reference to a container
        /// </summary>
        /// <param name="containerName"></param>
        /// <param name="createIfNotExists"></param>
        /// <returns></returns>
        private ICDBlobContainer GetContainer(string containerName, bool createIfNotExists = true)
        {
            var container = _client.GetContainerReference(containerName);

            if (createIfNotExists)
            {
                // Wait blocks the calling thread, and a failure arrives wrapped in
                // AggregateException.
                container.CreateIfNotExistsAsync().Wait();
            }

            return container;
        }

        /// <summary>
        /// Non-blocking twin of GetContainer, used by the async members.
        /// </summary>
        private async Task<ICDBlobContainer> GetContainerAsync(string containerName, bool createIfNotExists = true)
        {
            var container = _client.GetContainerReference(containerName);

            if (createIfNotExists)
            {
                await container.CreateIfNotExistsAsync().ConfigureAwait(continueOnCapturedContext: false);
            }

            return container;
        }

        /// <summary>
        /// Sanitizes the name even when there is no folder.
        /// </summary>
        private string ComposedBlobName(string folder, string blobName)
        {
            if (string.IsNullOrEmpty(folder))
                return SanitizeBlobName(blobName);
            else
                return SanitizeBlobName(folder) + "/" + SanitizeBlobName(blobName);
        }

        private static readonly Regex SanitizeBlobNameRegEx = new Regex("[^a-zA-Z0-9\\._\\-]");

        /// <summary>
        /// Replaces each character the regex matches, '/' included, with '_' and trims underscores
        /// at both ends; "x/y z" becomes "x_y_z". Null or empty is returned unchanged.
        /// </summary>
        public string SanitizeBlobName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            else
                return SanitizeBlobNameRegEx.Replace(name, "_").Trim('_');
        }

        /// <summary>
        /// Same name format as the BlobClient helper: customer id, current UTC date as yyyy-MM-dd,
        /// and container, then "/" and the blob name.
        /// </summary>
        private string GetBackupBlobName(int customerId, string sourceContainerName, string sourceBlobName)
        {
            return $"{customerId}.{DateTimeOffset.UtcNow:yyyy-MM-dd}.{sourceContainerName}/{sourceBlobName}";
        }
    }
}
