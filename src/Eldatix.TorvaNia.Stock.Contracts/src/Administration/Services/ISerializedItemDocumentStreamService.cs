/*
 * Stores serialized item document content as streams keyed by document id, with async add, read
 * and update and a synchronous delete returning a boolean.
 */
using System.IO;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface ISerializedItemDocumentStreamService
    {
        Task AddAsync(string documentId, Stream data);
        Task<Stream> GetAsync(string documentId);
        bool Delete(string documentId);
        Task UpdateAsync(string documentId, Stream data);
    }
}
