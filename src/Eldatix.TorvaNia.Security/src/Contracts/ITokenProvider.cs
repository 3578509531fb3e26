using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Security.Contracts
{
    /// <summary>
    /// Gives client-credentials access tokens for one identity endpoint.
    /// </summary>
    public interface ITokenProvider
    {
        Task<string> GetAccessTokenAsync(string client, string scope, CancellationToken token);

        Task<string> GetAccessTokenAsync(string client, string scope);
    }
}
