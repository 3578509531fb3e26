using System.IO;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Infrastructure.Storage;

namespace Eldatix.TorvaNia.Infrastructure.Cloud
{
    /// <summary>
    /// A device's synchronization data in the blob storage of the storage module: one blob per data id in the
    /// synchronization container.
    /// </summary>
    public class SynchronizationBlobStorageClient : ISynchronizationBlobStorageClient
    {
        private const string ContainerName = "sssynchronization";

        private readonly IBlobClient _blobClient;

        public SynchronizationBlobStorageClient(IBlobClient blobClient)
        {
            _blobClient = blobClient;
        }

        public Task<Stream> GetUploadStreamAsync(string dataId)
        {
            return _blobClient.GetUploadStreamAsync(dataId, ContainerName);
        }

        public Task<Stream> GetStreamAsync(string dataId)
        {
            return _blobClient.GetStreamAsync(dataId, ContainerName);
        }

        public Task<bool> DeleteSynchronizationDataAsync(string dataId)
        {
            return _blobClient.DeleteBlobAsync(dataId, ContainerName);
        }
    }
}
