/*
 * Application API for the administration side. It offers everything in IApplicationApiService plus
 * creating a service user under a customer.
 */
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.IdentityServer.Contracts;

namespace Eldatix.TorvaNia.IdentityServer.Contracts.Services
{
    public interface IAdministrationApplicationApiService : IApplicationApiService
    {
        /// <summary>
        /// Only the user name and customer are required. Email, given name, family name and
        /// language are nullable.
        /// </summary>
        Task CreateServiceUserAsync(string userName,
                                    string? email,
                                    string? givenName,
                                    string? familyName,
                                    string? language,
                                    IIdentityCustomer customer,
                                    CancellationToken cancellationToken);
    }
}
