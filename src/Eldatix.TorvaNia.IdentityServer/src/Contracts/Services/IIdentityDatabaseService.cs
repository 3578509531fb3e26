/*
 * Data access for identity. It exposes queryable users, customers and API keys, and user profile
 * lookups within a customer short name by name, email or external id. It also has writes for
 * use-policy acceptance, lockout state and external id.
 */
using System.Linq;
using System;
using Eldatix.TorvaNia.IdentityServer.Contracts;

namespace Eldatix.TorvaNia.IdentityServer.Contracts.Services
{
    public interface IIdentityDatabaseService
    {
        IQueryable<IIdentityUser> GetUsers();
        IIdentityUserProfile GetUserProfile(string name, string shortName);
        IIdentityUserProfile GetExternalUserProfile(string email, string shortName);
        IIdentityUserProfile GetUserProfileByEmail(string email, string shortName);
        IIdentityUserProfile GetUserProfileByExternalId(string externalId, string shortName);
        IQueryable<IIdentityCustomer> GetCustomers();
        IIdentityCustomerProfile GetCustomerProfile(string shortName);
        IQueryable<IIdentityApiKey> GetApiKeys();
        /// <summary>
        /// Takes a key, a password and a short name, and yields a user profile.
        /// </summary>
        IIdentityUserProfile ConsumeOneTimeAccess(string key, string password, string shortName);
        bool AcceptUsePolicy(string name, string shortName);
        /// <summary>
        /// Writes the lock flag, failed-attempt count and lock end together in one call, and
        /// reports the outcome as a bool.
        /// </summary>
        bool UpdateLoginRetryPolicy(IIdentityUser user, bool isLocked, int invalidLoginAttempts, DateTimeOffset? lockedUntil);
        bool UpdateUserExternalId(IIdentityUser user, string externalId);
        /// <summary>
        /// API scopes are looked up by numeric customer id, not by short name.
        /// </summary>
        string[] GetCustomerApiScopes(int customerId);
    }
}
