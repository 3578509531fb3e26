using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows
{
    /// <summary>
    /// Bearer-authorized requests to the Administration synchronization API, relative to its base
    /// URI. The responses belong to the caller, who checks their status.
    /// </summary>
    public interface ISynchronizationHttpClient
    {
        Task<HttpResponseMessage> GetAuthorizedAsync(string requestUri, CancellationToken cancellationToken);

        Task<HttpResponseMessage> PostAuthorizedAsync(string requestUri, HttpContent content, CancellationToken cancellationToken);

        Task<HttpResponseMessage> DeleteAuthorizedAsync(string requestUri, CancellationToken cancellationToken);
    }
}
