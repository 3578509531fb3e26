using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;

namespace Eldatix.TorvaNia.IdentityServer.Models
{
    /// <summary>
    /// A user as the databases give it.
    /// </summary>
    public class IdentityUser : IIdentityUser
    {
        public string Id { get; set; }
        public int CustomerId { get; set; }
        public string Role { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string ExternalId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Password { get; set; }
        public UserType UserType { get; set; }
        public string Language { get; set; }
        public bool ResetPasswordDuringNextLogin { get; set; }
        public bool IsUsePolicyAccepted { get; set; }
        public DateTimeOffset? LastModified { get; set; }
        public DateTimeOffset? ValidUntil { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// A user with what signing in needs: access, lock state, temporary password and claims.
    /// </summary>
    public sealed class IdentityUserProfile : IdentityUser, IIdentityUserProfile
    {
        public Func<bool> CanUpdateApplication { get; set; }
        public bool AreAclGenerated { get; set; }
        public AllowedAccess AllowedAccess { get; set; }
        public AuthenticationMethod? AuthenticationMethod { get; set; }
        public string TemporaryPassword { get; set; }
        public DateTimeOffset? TemporaryPasswordUntil { get; set; }
        public bool IsLocked { get; set; }
        public int InvalidLoginAttempts { get; set; }
        public DateTimeOffset? LockedUntil { get; set; }
        public DateTimeOffset? LastLoginAttempt { get; set; }
        public IReadOnlyCollection<Claim> Claims { get; set; }

        /// <summary>
        /// Passwords are stored as the Base64 SHA-1 hash of their UTF-8 bytes, as the
        /// access-control services write them; the temporary password likewise.
        /// </summary>
        public PasswordMatchingType IsPasswordMatching(string password)
        {
            if (password == null)
            {
                return PasswordMatchingType.NotMatching;
            }

            var hash = Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes(password)));
            if (!string.IsNullOrEmpty(Password) && Password == hash)
            {
                return PasswordMatchingType.Matching;
            }

            return !string.IsNullOrEmpty(TemporaryPassword) && TemporaryPassword == hash
                ? PasswordMatchingType.MatchingTemporary
                : PasswordMatchingType.NotMatching;
        }
    }

    /// <summary>
    /// A customer as the databases give it.
    /// </summary>
    public class IdentityCustomer : IIdentityCustomer
    {
        public int Id { get; set; }
        public TorvaNiaBrand Brand { get; set; }
        public string ShortName { get; set; }
        public string Secret { get; set; }
        public string ApexClientId { get; set; }
        public string ApexSecret { get; set; }
    }

    /// <summary>
    /// A customer with what signing in needs: state, trial, offline time, legal documents.
    /// </summary>
    public sealed class IdentityCustomerProfile : IdentityCustomer, IIdentityCustomerProfile
    {
        public string? ImageWebData { get; set; }
        public DateTimeOffset? TrialExpireDate { get; set; }
        public bool IsTrialPeriodExpired { get; set; }
        public bool IsMaxOfflineTimeEnabled { get; set; }
        public int? MaxOfflineTime { get; set; }
        public DateTimeOffset? LastMMAConnectTime { get; set; }
        public bool IsMaxOfflineTimeReached { get; set; }
        public bool IsDisabled { get; set; }
        public CustomerState? State { get; set; }
        public string? CloudBaseUrl { get; set; }
        public string? MessageToCustomer { get; set; }
        public string? Country { get; set; }
        public string? DistributorId { get; set; }
        public DateTimeOffset? LegalDocumentsAccepted { get; set; }
    }

    public sealed class IdentityApiKey : IIdentityApiKey
    {
        public string? Id { get; set; }
        public int CustomerId { get; set; }
        public string? Key { get; set; }
        public DateTimeOffset? ExpirationDate { get; set; }
    }

    internal sealed class IdentityDeviceProfile : IIdentityDeviceProfile
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsCloud { get; set; }
        public int CustomerId { get; set; }
        public string Language { get; set; }
        public AuthenticationType AuthenticationType { get; set; }
        public bool IsNewsFeedShown { get; set; }
        public DateTimeOffset? LastSynchronizedOn { get; set; }
        public string RemoteControlInformation { get; set; }
        public bool IsLocked { get; set; }
        public IReadOnlyCollection<string> AllowedUsers { get; set; }
        public IReadOnlyCollection<string> DisallowedUsers { get; set; }
        public IReadOnlyCollection<string> DisallowedUserGroups { get; set; }
    }

    public sealed class IdentitySettings : IIdentitySettings
    {
        public string Language { get; set; }
        public string DateTimeFormat { get; set; }
        public string NewsFeedAddress { get; set; }
        public bool IsNewsFeedEnabled { get; set; }
        public string[] MomentAbbreviations { get; set; }
        public long[] MomentUntils { get; set; }
        public int[] MomentOffsets { get; set; }
    }

    public sealed class RetryPolicySettings : IRetryPolicySettings
    {
        public bool RetryPolicyForLogin { get; set; }
        public int? MaxNumberOfLoginAttempts { get; set; }
        public int? ResetPeriod { get; set; }
    }

    public sealed class ServiceAccess : IServiceAccess
    {
        public bool IsDisabled { get; set; }
        public DateTimeOffset? AllowedUntil { get; set; }
    }

    public sealed class ExternalAccessoryAuthenticationMethods : IExternalAccessoryAuthenticationMethods
    {
        public bool IsCogesAvailable { get; set; }
        public bool IsFingerprintAvailable { get; set; }
    }
}
