/*
 * Stores and reads document content as streams keyed by document id, with async add, batch add,
 * update and read, a synchronous delete reporting a boolean, and item image operations keyed by
 * item id.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IDocumentStreamService
    {
        Task AddAsync(string documentId, Document document, Stream data);
        /// <summary>
        /// Batch add pairs each Document with its content as a byte array instead of a stream.
        /// </summary>
        Task AddManyAsync(IReadOnlyCollection<(Document document, byte[] data)> documents);
        Task UpdateAsync(string documentId, Stream data);
        Task<Stream> GetAsync(string documentId);
        bool Delete(string documentId);
        Task UpdateItemImagesAsync(string itemId);
        void DeleteItemImages(string itemId);
        void DeleteItemImagesMany(IReadOnlyCollection<string> itemIds);
    }
}
