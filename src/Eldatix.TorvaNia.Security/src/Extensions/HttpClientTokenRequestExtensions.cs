using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using IdentityModel.Client;

namespace Eldatix.TorvaNia.Security.Extensions
{
    /// <summary>
    /// Token requests in the positional form the token providers use.
    /// </summary>
    public static class HttpClientTokenRequestExtensions
    {
        public static Task<TokenResponse> RequestClientCredentialsTokenAsync(this HttpClient client, string address, string clientId, string clientSecret, string scope, CancellationToken cancellationToken = default(CancellationToken))
        {
            return client.RequestClientCredentialsTokenAsync(
                new ClientCredentialsTokenRequest
                {
                    Address = address,
                    ClientId = clientId,
                    ClientSecret = clientSecret,
                    Scope = scope
                },
                cancellationToken);
        }
    }
}
