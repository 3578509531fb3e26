/*
 * Calls the application API on behalf of a customer, and every method takes that customer as its
 * first argument. The methods cover settings and policy lookups, login-event logging, locked-user
 * email, user patching, and password and legal-document flows.
 * IAdministrationApplicationApiService and IDailyUseApplicationApiService extend it with
 * site-specific calls.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Eldatix.TorvaNia.IdentityServer.Models;
using Eldatix.TorvaNia.IdentityServer.Contracts;

namespace Eldatix.TorvaNia.IdentityServer.Contracts.Services
{
    public interface IApplicationApiService
    {
        Task<IIdentitySettings> GetSettingsAsync(IIdentityCustomer customer, CancellationToken cancellationToken = default(CancellationToken));
        Task<IRetryPolicySettings> GetRetryPolicySettingsAsync(IIdentityCustomer customer, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// The result is nullable, so callers must handle the case where no service-access data
        /// comes back.
        /// </summary>
        Task<IServiceAccess?> GetServiceAccessUntilAsync(IIdentityCustomer customer, CancellationToken cancellationToken);
        /// <summary>
        /// Returns the concrete SamlSettings class rather than ISamlSettings, and may return null.
        /// </summary>
        Task<SamlSettings?> GetSamlSettingsAsync(IIdentityCustomer customer, CancellationToken cancellationToken);
        /// <summary>
        /// Takes the whole AuthenticateResult, which can carry either success or failure, together
        /// with the user's name and full name.
        /// </summary>
        Task CreateLoginEventAsync(IIdentityCustomer customer, string userName, string userFullName, AuthenticateResult authenticateResult, CancellationToken cancellationToken = default(CancellationToken));
        Task SendUserLockedEmailAsync(IIdentityCustomer customer, IIdentityUser user, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Patch data is a loose string-to-object dictionary. The bool result is the only success
        /// signal.
        /// </summary>
        Task<bool> PatchUserAsync(IIdentityCustomer customer, IIdentityUser user, IDictionary<string, object> patchData, CancellationToken cancellationToken);
        /// <summary>
        /// Keyed by user name rather than a user object. Email is optional.
        /// </summary>
        Task ResetUserPasswordAsync(IIdentityCustomer customer, string userName, string? email, CancellationToken cancellationToken = default(CancellationToken));
        Task ChangeUserPasswordAsync(IIdentityCustomer customer, IIdentityUser user, string password, CancellationToken cancellationToken = default(CancellationToken));
        Task AcceptLegalDocumentsAsync(IIdentityCustomer customer, string userName, string[] documentNames, CancellationToken cancellationToken = default(CancellationToken));
    }
}
