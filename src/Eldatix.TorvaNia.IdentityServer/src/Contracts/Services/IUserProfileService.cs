/*
 * User and customer operations, mostly keyed by customer short name: password reset and change,
 * SAML settings lookup, a service-access check, and finding a user by external id or email.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.IdentityServer.Contracts;

namespace Eldatix.TorvaNia.IdentityServer.Contracts.Services
{
    public interface IUserProfileService
    {
        Task ResetPasswordAsync(string shortName, string userName, string? email, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Returns the affected user as IIdentityUser.
        /// </summary>
        Task<IIdentityUser> ChangePasswordAsync(string shortName, string userName, string password, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Takes only a start time, not a customer. Each tuple gives a user's name, last change,
        /// validity end and deletion flag.
        /// </summary>
        Task<IReadOnlyCollection<(string Name, DateTimeOffset? LastModified, DateTimeOffset? ValidUntil, bool IsDeleted)>> GetInvalidatedAsync(DateTimeOffset from, CancellationToken cancellationToken = default(CancellationToken));
        Task<bool> IsServiceAccessDisabledAsync(IIdentityCustomerProfile customerProfile, CancellationToken cancellationToken = default(CancellationToken));
        Task<ISamlSettings?> GetSamlSettingsAsync(string shortName, CancellationToken cancellationToken = default);
        /// <summary>
        /// External id comes before email in the argument list, so keep the order when calling.
        /// </summary>
        IIdentityUserProfile GetUserForEmailOrExternalId(string externalId, string email, string shortName);
    }
}
