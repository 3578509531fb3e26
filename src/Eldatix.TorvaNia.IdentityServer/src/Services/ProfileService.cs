/*
 * Builds the claims issued for a user and decides whether a user is active. It also finds users by
 * external id or email, fetches SAML settings, runs password reset and change, and lists
 * invalidated users. The two profile methods work out the customer short name the same way: the
 * "cust_name" claim if present, otherwise, for the user-info endpoint only, the part of the
 * subject id before the first backslash. User and customer records come from the database service.
 * Service access, SAML, password reset and password change go through the application API service
 * once the customer is resolved.
 */
using IdentityModel;
using IdentityServer4.Extensions;
using IdentityServer4.Models;
using IdentityServer4.Services;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Configuration.Clients;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Extensions;
using Eldatix.TorvaNia.IdentityServer.Models;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
using Eldatix.TorvaNia.IdentityServer.Services.Licensing;
using Eldatix.TorvaNia.Licensing.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.IdentityServer.Services
{
    internal class ProfileService : IProfileService, IUserProfileService
    {
        private readonly IEnvironmentService _environmentService;
        private readonly IIdentityContextService _identityContextService;
        private readonly IIdentityDatabaseService _databaseService;
        private readonly IApplicationApiService _applicationApiService;
        private readonly ILogger<ProfileService> _logger;
        /// <summary>
        /// May be null because the constructor parameter defaults to null; license claims are then
        /// left out.
        /// </summary>
        private readonly ICustomerLicenseProvider _customerLicenseProvider;

        public ProfileService(
            IEnvironmentService environmentService,
            IIdentityContextService identityContextService,
            IIdentityDatabaseService databaseService,
            IApplicationApiService applicationApiService,
            ILogger<ProfileService> logger,
            ICustomerLicenseProvider customerLicenseProvider = null)
        {
            _environmentService = environmentService;
            _identityContextService = identityContextService;
            _databaseService = databaseService;
            _applicationApiService = applicationApiService;
            _logger = logger;
            _customerLicenseProvider = customerLicenseProvider;
        }

        public async Task GetProfileDataAsync(ProfileDataRequestContext context)
        {
            context.LogProfileRequest(_logger);
            var subjectId = context.Subject.GetSubjectId();
            // Example: with no "cust_name" claim, subject "acme\jdoe" called from
            // "UserInfoEndpoint" gives "acme". A subject with no backslash yields the whole id.
            // Any other caller without the claim passes null to the lookup.
            var shortName = context.Subject.Claims.FirstOrDefault(c =>
            c.Type == "cust_name")?.Value
            ?? (context.Caller == "UserInfoEndpoint"
            ? subjectId?.Split(new[] { "\\" }, StringSplitOptions.None).FirstOrDefault()
            : null);

            var loginMethod = context.Subject.Claims.FirstOrDefault(c =>
            c.Type == "login_method")?.Value;

            // When no profile is found, nothing is written to IssuedClaims and only the logging
            // below runs.
            var profile = _databaseService.GetUserProfile(subjectId, shortName);

            if (profile != null)
            {
                var isErpClient = context.Client.ClientId == ErpClient.ClientId;
                // Replaces whatever claims were already issued with a copy of the profile's stored
                // claims, treating null as empty. The stored claims go in before the chained
                // TryAdd calls.
                context.IssuedClaims = [.. (profile.Claims ?? [])];
                // Names containing a backslash count as Standard users and all others as Service,
                // so "acme\jdoe" is Standard. The user name is passed to the culture lookup only
                // for the ERP client, and the culture's name becomes the locale claim.
                context.IssuedClaims
                    .TryAdd(JwtClaimTypes.Role, profile.Role)
                    .TryAdd(JwtClaimTypes.Name, profile.Name)
                    .TryAdd("login_method", loginMethod)
                    .TryAdd("cust_id", profile.CustomerId.ToString())
                    .TryAdd("user_id", profile.Id)
                    .TryAdd("cust_name", shortName)
                    .TryAdd("full_name", GetUserFullName(profile))
                    .TryAdd("user_type", profile.Name.Contains("\\") ? UserType.Standard.ToString() : UserType.Service.ToString())
                    .TryAdd(JwtClaimTypes.Email, profile.Email)
                    .TryAdd(JwtClaimTypes.Locale, (await _environmentService.GetCultureInfoAsync(shortName,  isErpClient ? profile.Name : null)).Name);

                // Same test as isErpClient. Profiles issued to the ERP client are expected to
                // carry AllowedAccess, because the enum is cast to int and sent as text, so a null
                // value would throw.
                if (string.Equals(context.Client.ClientId, ErpClient.ClientId))
                {
                    context.IssuedClaims.TryAdd("user_allowed_access", ((int)profile.AllowedAccess!).ToString());
                }

                if (_customerLicenseProvider != null)
                {
                    var license = await _customerLicenseProvider.GetLicenseAsync();
                    // The status enum is sent as its integer value, and 2 is used when the
                    // provider returns no license.
                    context.IssuedClaims.TryAdd("lic_sts", (license != null ? (int)license.GetStatus() : 2).ToString());
                    var expDate = license?.GetExpireDate();
                    if (expDate.HasValue)
                    {
                        // The expiry is written as Unix seconds and is added only when the license
                        // has an expiry date.
                        context.IssuedClaims.TryAdd("lic_exp", expDate.Value.ToUnixTimeSeconds().ToString());
                    }
                }
            }

            context.LogIssuedClaims(_logger);
        }

        public Task IsActiveAsync(IsActiveContext context)
        {
            var subjectId = context.Subject.GetSubjectId();
            var shortName = context.Subject.Claims.FirstOrDefault(c =>
            c.Type == "cust_name")?.Value
            ?? (context.Caller == "UserInfoEndpoint"
            ? subjectId?.Split(new[] { "\\" }, StringSplitOptions.None).FirstOrDefault()
            : null);

            _logger.LogDebug("Checking if user {User} is active for customer {ShortName}", subjectId, shortName);

            var profile = _databaseService.GetUserProfile(subjectId, shortName);
            if (profile == null)
            {
                _logger.LogWarning("User '{User}' not found for customer '{ShortName}'",
                    subjectId, shortName);
            }
            else if (profile.IsLocked)
            {
                _logger.LogWarning("User '{User}' is locked for customer '{ShortName}'",
                    subjectId, shortName);
            }

            // Active only when the profile exists and is not locked. Both failing cases were
            // logged above.
            context.IsActive = profile != null && !profile.IsLocked;

            return Task.CompletedTask;
        }

        private static string GetUserFullName(IIdentityUserProfile profile)
        {
            // Blank first name gives the last name, or the account name if the last name is null.
            // Example: first "Ann", last null, name "acme\ann" gives "Ann acme\ann"; first blank,
            // last "Lee" gives "Lee".
            return string.IsNullOrWhiteSpace(profile.FirstName) ? profile.LastName ?? profile.Name : profile.FirstName + " " + (profile.LastName ?? profile.Name);
        }

        /// <summary>
        /// Looks up by external id first and falls back to email within the customer. When an
        /// external id was given and the matched profile has none stored, that id is saved to the
        /// profile, so later logins can match on it directly.
        /// </summary>
        public IIdentityUserProfile GetUserForEmailOrExternalId(string externalId, string email, string shortName)
        {
            IIdentityUserProfile mapping = null;
            if (!string.IsNullOrWhiteSpace(externalId))
            {
                mapping = _databaseService.GetUserProfileByExternalId(externalId, shortName);
            }

            if (mapping == null)
            {
                mapping = _databaseService.GetUserProfileByEmail(email, shortName);
            }

            if (!string.IsNullOrWhiteSpace(externalId) && mapping != null && mapping.ExternalId == null)
            {
                _databaseService.UpdateUserExternalId(mapping, externalId);
            }

            return mapping;
        }

        public async Task<bool> IsServiceAccessDisabledAsync(IIdentityCustomerProfile customerProfile, CancellationToken cancellationToken = default)
        {
            var serviceAccess = await _applicationApiService.GetServiceAccessUntilAsync(customerProfile, cancellationToken);
            // Only the disabled flag of the API's service-access result is used.
            return serviceAccess.IsDisabled;
        }

        public async Task<ISamlSettings> GetSamlSettingsAsync(string shortName, CancellationToken cancellationToken = default)
        {
            var customer = _databaseService.GetCustomerProfile(shortName);
            if (customer == null)
            {
                _logger.LogWarning("Customer {ShortName} not found in database", shortName);
                return null;
            }

            // The "as" cast returns null when the API returns some other ISamlSettings type, and
            // that null is passed back to the caller.
            var samlSettings = await _applicationApiService.GetSamlSettingsAsync(customer, cancellationToken) as SamlSettings;

            if (!string.IsNullOrWhiteSpace(samlSettings?.LoginConsumerUrl))
            {
                // Keeps the configured path and query but takes the scheme, host and port from the
                // current request's base URI. A relative or malformed stored URL makes the Uri
                // constructor throw.
                samlSettings.LoginConsumerUrl = new UriBuilder(_identityContextService.GetBaseUriFromRequest())
                {
                    Path = new System.Uri(samlSettings.LoginConsumerUrl).PathAndQuery
                }.ToString();
            }

            return samlSettings;
        }

        public async Task ResetPasswordAsync(string shortName, string userName, string email, CancellationToken cancellationToken = default)
        {
            _logger.LogDebug("Calling password reset for user '{UserName}' with email '{Email}' for customer '{ShortName}'",
                userName, email, shortName);

            // A missing customer is reported to callers as an InvalidOperationException with the
            // code "CustomerNotAvailable" rather than a null result.
            var customer = await _databaseService.GetCustomers().SingleOrDefaultSafeAsync(x => x.ShortName == shortName, cancellationToken);
            if (customer == null)
            {
                _logger.LogWarning("Unable to reset '{UserName}' password because customer '{ShortName}' does not exist", userName, shortName);
                throw new InvalidOperationException("CustomerNotAvailable");
            }

            await _applicationApiService.ResetUserPasswordAsync(customer, userName, email, cancellationToken);
        }

        public async Task<IIdentityUser> ChangePasswordAsync(string shortName, string userName, string password, CancellationToken cancellationToken = default)
        {
            _logger.LogDebug("Calling password change for user '{UserName}' for customer '{ShortName}'",
                userName, shortName);

            var customer = await _databaseService.GetCustomers().SingleOrDefaultSafeAsync(x => x.ShortName == shortName, cancellationToken);
            if (customer == null)
            {
                _logger.LogWarning("Unable to change password for user '{UserName}' because customer '{ShortName}' does not exist",
                    userName, shortName);
                throw new InvalidOperationException("CustomerNotAvailable");
            }

            // The user must belong to this customer, match the name and not be deleted. Deleted
            // accounts are treated as not existing.
            var user = await _databaseService.GetUsers().SingleOrDefaultSafeAsync(x =>
                x.CustomerId == customer.Id &&
                x.Name == userName &&
                !x.IsDeleted, cancellationToken);

            if (user == null)
            {
                _logger.LogWarning("Unable to change password for user '{UserName}' because user does not exist for customer '{ShortName}'",
                    userName, shortName);
                throw new InvalidOperationException("UserDoesntExist");
            }

            // The user entity is returned after the API call, so callers receive the record as it
            // was read before the change.
            await _applicationApiService.ChangeUserPasswordAsync(customer, user, password, cancellationToken);

            return user;
        }

        public async Task<IReadOnlyCollection<(string Name, DateTimeOffset? LastModified, DateTimeOffset? ValidUntil, bool IsDeleted)>> GetInvalidatedAsync(DateTimeOffset from, CancellationToken cancellationToken = default)
        {
            _logger.LogDebug("Getting invalidated profiles");

            // Selects users that are deleted or whose ValidUntil has passed, modified at or after
            // "from", and runs that query against the database. Grouping then happens in memory by
            // name alone, keeping the most recently modified row per name. Example: two "jdoe"
            // rows modified at T1 and at a later T2 give just the T2 row.
            return (await _databaseService.GetUsers()
                .Where(x => x.IsDeleted || x.ValidUntil < DateTimeOffset.UtcNow)
                .Where(x => x.LastModified >= from)
                .Select(x => new { x.Name, x.LastModified, x.ValidUntil, x.IsDeleted })
                .ToArraySafeAsync(cancellationToken))
                .GroupBy(x => x.Name)
                .Select(g => g.OrderByDescending(x => x.LastModified).FirstOrDefault())
                .Select(x => new ValueTuple<string, DateTimeOffset?, DateTimeOffset?, bool>(x.Name, x.LastModified, x.ValidUntil, x.IsDeleted))
                .ToList();
        }
    }
}
