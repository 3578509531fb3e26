using System.IO;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// Implemented by DocumentStreamRepository.
    /// </summary>
    public interface IDocumentStreamRepository
    {
        Task AddAsync(string documentId, Stream data);

        Task<Stream> GetAsync(string documentId);

        bool Delete(string documentId);
    }
}
