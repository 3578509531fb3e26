/*
 * Stores, reads and deletes document streams in blob storage, keeping each customer's documents
 * under separate blob names. Every operation builds its blob name with GetBlobName from the
 * current thread principal and the document id. Each operation targets the container that a
 * derived class supplies through BlobContainerName.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Infrastructure.Storage;
using static Eldatix.TorvaNia.Security.UserExtensions;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Administration
{
    public abstract class BlobDocumentStreamRepository
    {
        private readonly IBlobClient _blobClient;

        public BlobDocumentStreamRepository(IBlobClient blobClient)
        {
            _blobClient = blobClient;
        }

        protected abstract string BlobContainerName { get; }

        public Task AddAsync(string documentId, Stream data)
        {
            return _blobClient.UploadStreamAsync(GetBlobName(documentId), BlobContainerName, data);
        }

        public async Task<Stream> GetAsync(string documentId)
        {
            var blobResult = await _blobClient.DownloadToStream(GetBlobName(documentId), BlobContainerName);

            return blobResult.BlobStream;
        }

        public bool Delete(string documentId)
        {
            _blobClient.DeleteBlob(GetBlobName(documentId), BlobContainerName);

            return true;
        }

        /// <summary>
        /// The name is the principal's customer id, a dot, then the document id: customer "c1" and
        /// document "d7" give "c1.d7". AddAsync, GetAsync and Delete all go through this method, so
        /// an override changes the naming for all three at once.
        /// </summary>
        protected virtual string GetBlobName(string documentId)
        {
            return $"{Thread.CurrentPrincipal.GetCustomerId()}.{documentId}";
        }
    }
}
