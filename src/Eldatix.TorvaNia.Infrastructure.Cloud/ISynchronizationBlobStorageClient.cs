using System.IO;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Infrastructure.Cloud
{
    /// <summary>
    /// Blob storage of a device's synchronization data: one blob per data id, written through the upload stream,
    /// read back and deleted once the data reached the server.
    /// </summary>
    public interface ISynchronizationBlobStorageClient
    {
        Task<Stream> GetUploadStreamAsync(string dataId);

        Task<Stream> GetStreamAsync(string dataId);

        Task<bool> DeleteSynchronizationDataAsync(string dataId);
    }
}
