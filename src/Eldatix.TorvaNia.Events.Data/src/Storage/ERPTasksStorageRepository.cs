/*
 * Keeps ERP task data as text blobs in one storage container. Each item's blob name is prefixed
 * with the current principal's customer id, which separates customers within the container. A
 * task's result is kept in a second blob whose item id has "_result" appended.
 */
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Events.Data.Storage
{
    public class ERPTasksStorageRepository : IERPTasksStorageRepository
    {
        private const string ContainerName = "sstasks";

        private readonly IBlobClient _blobClient;

        public ERPTasksStorageRepository(IBlobClient blobClient)
        {
            _blobClient = blobClient;
        }

        public void AddOrUpdate(string itemId, string data)
        {
            _blobClient.UploadText(GetBlobName(itemId), ContainerName, data);
        }

        /// <summary>
        /// Takes a full blob name, not an item id, and adds no customer prefix. Callers must pass a
        /// name from GetBlobName or from a listing.
        /// </summary>
        public void Delete(string blobName)
        {
            _blobClient.DeleteBlob(blobName, ContainerName);
        }

        public string Get(string itemId)
        {
            var blob = _blobClient.DownloadText(GetBlobName(itemId), ContainerName);
            return blob;
        }

        public void AddResult(string id, string data)
        {
            AddOrUpdate(id + "_result", data);
        }

        /// <summary>
        /// Any exception from the download, including one for a blob that does not exist yet,
        /// becomes null.
        /// </summary>
        public string GetResult(string id)
        {
            try
            {
                var result = Get(id + "_result");
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Passes null as the second listing argument and does not filter by customer id. The
        /// Select is lazy, so the downloads start only when the sequence is enumerated, and start
        /// again on each enumeration.
        /// </summary>
        public IEnumerable<Task<BlobDownloadModel>> GetAll()
        {
            var blobs = _blobClient.ListAllBlobs(ContainerName, null);

            return blobs.Select(b =>
            {
                return _blobClient.DownloadToStream(b.Name, ContainerName, true);
            });
        }

        public string GetBlobName(string itemId)
        {
            // This depends on Thread.CurrentPrincipal being set on the calling thread. For
            // example, customer 42 with item "abc" gives "42.abc", and its result blob is
            // "42.abc_result".
            var customerId = System.Threading.Thread.CurrentPrincipal.GetCustomerId();
            return $"{customerId}.{itemId}";
        }
    }
}
