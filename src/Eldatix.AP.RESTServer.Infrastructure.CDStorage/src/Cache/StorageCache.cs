/*
 * Maps a content type, a URI and an ETag to a blob in the cache's files container, and copies a
 * stream into such a blob. Get only builds a reference and does not check whether the blob exists.
 */
using Eldatix.CD.Storage.Blob;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.AP.RESTServer.Infrastructure.CDStorage.Cache
{
    public class StorageCache
    {
        private const int InvalidateOlderThanDays = 30;
        private readonly ICDBlobContainer _filesContainer;

        public StorageCache(StorageContainers storageContainers)
        {
            _filesContainer = storageContainers.Files;
        }

        public ICDBlob Get(string type, string eTag, Uri uri)
        {
            var uriHash = HashHelper.GetHash(uri.ToString());
            var etagHash = HashHelper.GetHash(eTag);
            // For type "img" the key is "img-" then 32 hex characters, "-", then 32 more. A
            // changed ETag therefore names a different blob.
            var key = $"{type}-{uriHash}-{etagHash}";

            return _filesContainer.GetBlobReference(key);
        }

        public async Task SetAsync(ICDBlob blob, System.IO.Stream content, CancellationToken cancellationToken)
        {
            using (var blobStream = await blob.OpenWriteAsync(true, null, cancellationToken))
            {
                // Copies in 1 MiB chunks. The blob stream is disposed when the using block ends,
                // after the copy completes.
                await content.CopyToAsync(blobStream, 0x100000, cancellationToken);
            }
        }
    }
}
