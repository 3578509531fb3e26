using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using System.IO;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    /// <summary>
    /// Service for managing SerializedItemDocumentStreams on the internal database.
    /// </summary>
    public class SerializedItemDocumentStreamService : ISerializedItemDocumentStreamService
    {
        private readonly ISerializedItemDocumentStreamRepository _repository;
        private readonly ISerializedItemDocumentRepository _documentRepository;
        private readonly ISerializedItemInstanceRepository _instanceRepository;

        /// <summary>
        /// Constructor for SerializedItemDocumentStreamService.
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="documentRepository"></param>
        /// <param name="instanceRepository"></param>
        public SerializedItemDocumentStreamService(ISerializedItemDocumentStreamRepository repository, ISerializedItemDocumentRepository documentRepository, ISerializedItemInstanceRepository instanceRepository)
        {
            _repository = repository;
            _documentRepository = documentRepository;
            _instanceRepository = instanceRepository;
        }


        /// <summary>
        /// Add document stream to the internal only collection based on document id.
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="data"></param>
        public async Task AddAsync(string documentId, Stream data)
        {
            // The stream is passed on as given; this service neither rewinds nor disposes it.
            await _repository.AddAsync(documentId, data);
        }

        /// <summary>
        /// Update document stream in the internal only collection based on document id.
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="data"></param>
        public async Task UpdateAsync(string documentId, Stream data)
        {
            // Any stream already stored for this id is removed first, so the add then puts the new
            // file in its place. The returned bool is ignored, so an id with no stored stream
            // still gets one added. The two calls are separate steps: if AddAsync throws, the
            // earlier stream has already been removed.
            _repository.Delete(documentId);
            await _repository.AddAsync(documentId, data);
        }

        /// <summary>
        /// Get document stream form the internal only collection based on document id.
        /// </summary>
        /// <param name="documentId"></param>
        /// <returns></returns>
        public Task<Stream> GetAsync(string documentId)
        {
            // Hands back the repository task directly instead of awaiting it here.
            return _repository.GetAsync(documentId);
        }

        /// <summary>
        /// Delete document stream form the internal only collection based on document id.
        /// </summary>
        /// <param name="documentId"></param>
        public bool Delete(string documentId)
        {
            return _repository.Delete(documentId);
        }
    }
}
