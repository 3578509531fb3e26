/*
 * Resolves the "files" container of the "Cache" account once, at construction, creating it if
 * absent, and exposes it through Files.
 */
using Eldatix.CD.Storage;
using Eldatix.CD.Storage.Blob;

namespace Eldatix.AP.RESTServer.Infrastructure.CDStorage.Cache
{
    public class StorageContainers
    {
        public StorageContainers(ICDStorageManager cdStorageManager)
        {
            var container = cdStorageManager
                .GetAccount("Cache")
                .CreateBlobClient()
                .GetContainerReference("files");

            // Wait blocks the constructor until creation finishes, so Files is never handed out
            // before then. A failure surfaces as an AggregateException.
            container.CreateIfNotExistsAsync().Wait();

            Files = container;
        }

        public ICDBlobContainer Files { get; private set; }
    }
}
