/*
 * Fetches an access token string for a customer, client id and requested scope.
 */
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.IdentityServer.Contracts;

namespace Eldatix.TorvaNia.IdentityServer.Contracts.Services
{
    internal interface IApplicationApiTokenClient
    {
        Task<string> GetAccessTokenAsync(IIdentityCustomer customerProfile, string clientId, string scope, CancellationToken cancellationToken);
    }
}
