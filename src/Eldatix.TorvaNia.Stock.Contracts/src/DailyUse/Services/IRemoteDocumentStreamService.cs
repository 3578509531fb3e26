/*
 * Contract that fetches a remote document by id as a raw HttpResponseMessage, with a token to
 * cancel the request.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IRemoteDocumentStreamService
    {
        Task<HttpResponseMessage> Get(string documentId, CancellationToken token);
    }
}
