using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Infrastructure.Storage;

namespace Eldatix.TorvaNia.Events.Contracts.Repositories
{
    /// <summary>
    /// ERP task payloads and results kept as blobs of the current customer (implemented by ERPTasksStorageRepository).
    /// </summary>
    public interface IERPTasksStorageRepository
    {
        void AddOrUpdate(string itemId, string data);

        void Delete(string blobName);

        string Get(string itemId);

        void AddResult(string id, string data);

        string GetResult(string id);

        IEnumerable<Task<BlobDownloadModel>> GetAll();

        string GetBlobName(string itemId);
    }
}
