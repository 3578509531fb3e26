/*
 * Reads users, customers, API keys and feature scopes from an Entity Framework context and turns
 * them into identity profile objects for the admin portal's identity server. Every public user
 * lookup hands a predicate to the private GetUserProfile, which calls GetUser to resolve customer,
 * user, group and ACL flag before it builds claims and access flags. When a customer license
 * provider is injected, license data replaces stored customer values in GetCustomerProfile,
 * GetCustomers and GetCustomerApiScopes. The write methods load one user row, change it inside
 * WithSaveChanges and report success when the returned count is positive.
 */
using IdentityServer4.Models;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Data.Administration;
using Eldatix.TorvaNia.IdentityServer.Models;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
using Eldatix.TorvaNia.IdentityServer.Services.Licensing;
using Eldatix.TorvaNia.Licensing.Data;
using Eldatix.TorvaNia.Licensing.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using IdentityServerSettings = Eldatix.TorvaNia.IdentityServer.Configuration.IdentityServerSettings;

namespace Eldatix.TorvaNia.IdentityServer.Services.Administration
{
    /// <summary>
    /// Derives from IdentityDatabaseService and passes it the same context and logger, which are
    /// also kept in its own fields for direct use.
    /// </summary>
    internal sealed class IdentityAdministrationDatabaseService : IdentityDatabaseService, IIdentityDatabaseService
    {
        private readonly IdentityAdministrationDbContext _dbContext;
        private readonly ILogger<IdentityAdministrationDatabaseService> _logger;
        private readonly ICustomerLicenseProvider _customerLicenseProvider;

        /// <summary>
        /// The license provider is optional; when it is null, customer data, customer lists and
        /// feature scopes come only from the database.
        /// </summary>
        public IdentityAdministrationDatabaseService(
            IdentityAdministrationDbContext dbContext,
            ILogger<IdentityAdministrationDatabaseService> logger,
            ICustomerLicenseProvider customerLicenseProvider = null)
            : base(dbContext, logger)
        {
            _dbContext = dbContext;
            _logger = logger;
            _customerLicenseProvider = customerLicenseProvider;
        }

        /// <inheritdoc />
        public IIdentityUserProfile ConsumeOneTimeAccess(string key, string password, string shortName)
        {
            // One-time access always yields null here, so callers see it as no profile found.
            _logger.LogDebug("One time access is not supported on the Admin Portal");
            return null;
        }

        /// <inheritdoc />
        public IIdentityUserProfile GetExternalUserProfile(string email, string shortName)
        {
            // External users are matched by email plus an Id starting with a fixed prefix, with no
            // UserType filter, unlike the plain email lookup.
            return GetUserProfile(x => x.Email == email && x.Id.StartsWith("Okta"), shortName);
        }

        /// <inheritdoc />
        public IIdentityUserProfile GetUserProfile(string name, string shortName)
        {
            return GetUserProfile(x => x.Name == name, shortName);
        }

        /// <inheritdoc />
        public IIdentityUserProfile GetUserProfileByEmail(string email, string shortName)
        {
            // Users whose UserType is null don't match this filter, although the built profile
            // would treat null as Standard.
            return GetUserProfile(x => x.Email == email && x.UserType == UserType.Standard, shortName);
        }

        /// <inheritdoc />
        public IIdentityUserProfile GetUserProfileByExternalId(string externalId, string shortName)
        {
            return GetUserProfile(x => x.ExternalId == externalId && x.UserType == UserType.Standard, shortName);
        }

        /// <summary>
        /// Retrieves a user's access profile.
        /// </summary>
        private IIdentityUserProfile GetUserProfile(System.Linq.Expressions.Expression<Func<User, bool>> userQuery, string shortName)
        {
            // GetUser returns default, meaning all four values null, when the customer doesn't
            // exist.
            var (customer, user, userGroup, isUserAclGenerated) = GetUser(userQuery, shortName);

            // A user whose group is missing, deleted or owned by another customer also yields
            // null, even though GetUser found the user.
            if (customer == null || user == null || userGroup == null)
            {
                return null;
            }

            // The brand enum is sent as its integer text, so a brand value of 3 becomes the claim
            // value "3".
            var claims = new List<Claim>
            {
                new Claim("brand_id", ((int)customer.BrandId).ToString()),
            };

            // Both values must be non-null; if only one is set, neither claim is added.
            if (customer.ApexClientId != null && customer.ApexSecret !=  null)
            {
                claims.Add(new Claim("apex_client_id", customer.ApexClientId));
                claims.Add(new Claim("apex_client_secret", customer.ApexSecret));
            }

            if (customer.State == CustomerState.Demo)
            {
                claims.Add(new Claim("demo_mode", "demo"));
            }

            // An empty base URL is skipped the same way as a null one.
            if (!string.IsNullOrEmpty(customer.CloudBaseUrl))
            {
                claims.Add(new Claim("base_url", customer.CloudBaseUrl));
            }

            var isLocked = user.IsLocked;
            // An expired lock is treated as unlocked in memory only, without touching the
            // database; a null LockedUntil makes the comparison false, so a lock without an end
            // date stays in force.
            if (isLocked && user.LockedUntil < DateTimeOffset.UtcNow)
            {
                _logger.LogInformation("User '{UserName}' was locked by the locked period passed ({LockedUntil}), considering as unlocked", user.Name, user.LockedUntil);
                isLocked = false;
            }

            // For an expired lock, e.g. IsLocked true, LockedUntil an hour ago, 5 attempts, the
            // profile gets IsLocked false, InvalidLoginAttempts 0 and LockedUntil null; otherwise
            // stored values pass through. Group flags are OR-ed, so a group with ERP and admin
            // portal access yields ERP | AdminPortal.
            var userProfile = new IdentityUserProfile
            {
                Id = user.Id,
                Name = user.Name,
                FirstName = user.UserName,
                LastName = user.UserSurname,
                Email = user.Email,
                ExternalId = user.ExternalId,
                CustomerId = customer.Id,
                Role = userGroup.Name,
                AllowedAccess = (userGroup.HasERPAccess ? AllowedAccess.ERP : 0)
                             | (userGroup.HasExternalAccess ? AllowedAccess.External : 0)
                             | (userGroup.HasAdministratorAccess ? AllowedAccess.Administrator : 0)
                             | (userGroup.HasAdminPortalAccess ? AllowedAccess.AdminPortal : 0),
                IsLocked = isLocked,
                InvalidLoginAttempts = !user.IsLocked || isLocked ? user.InvalidLoginAttempts : 0,
                LockedUntil = user.IsLocked && !isLocked ? null : user.LockedUntil,
                ValidUntil = user.ValidUntil,
                Password = user.Password,
                ResetPasswordDuringNextLogin = user.ResetPasswordDuringNextLogin,
                TemporaryPassword = user.TemporaryPassword,
                TemporaryPasswordUntil = user.TemporaryPasswordUntil,
                Language = user.Language,
                AreAclGenerated = isUserAclGenerated ?? false,
                UserType = user.UserType ?? UserType.Standard,
                IsUsePolicyAccepted = user.IsLicenceAccepted,
                Claims = claims.ToArray()
            };
            return userProfile;
        }

        /// <inheritdoc/>
        public IIdentityCustomerProfile GetCustomerProfile(string shortName)
        {
            // SingleOrDefault throws if more than one customer shares the short name.
            var customer = _dbContext.Set<Customer>().SingleOrDefault(x => x.ShortName == shortName);
            if (customer == null)
            {
                _logger.LogWarning("Customer '{ShortName}' does not exist.", shortName);
                return null;
            }
            if (_customerLicenseProvider is not null)
            {
                // The prior state is kept so the warning below is logged only when the license
                // changes it.
                var isDisabledBeforeLicense = customer.IsDisabled;
                var license = _customerLicenseProvider.GetLicense();
                if (license is not null)
                {
                    // License values overwrite the tracked entity in memory; this method doesn't
                    // save them. int.Parse throws if the license customer id isn't numeric, and
                    // the license secret is passed through the Sha512 extension before use.
                    customer.Id = int.Parse(license.CustomerId);
                    customer.CountryCode = license.CustomerCountry;
                    customer.DistributorId = license.DistributorId;
                    customer.BrandId = (TorvaNiaBrand)license.BrandId.GetValueOrDefault();
                    customer.ShortName = license.CustomerShortName;
                    customer.Secret = license.CustomerSecret.Sha512();
                    var status = license.GetStatus();
                    // Only a Disabled status disables the customer. The warning fires when the
                    // flag changed and the status isn't Valid, e.g. enabled before and Disabled
                    // now; a disabled customer re-enabled by a Valid license logs nothing.
                    customer.IsDisabled = status == LicenseStatus.Disabled;
                    if (customer.IsDisabled != isDisabledBeforeLicense && status != LicenseStatus.Valid)
                    {
                        _logger.LogWarning("Customer '{ShortName}' set to disabled because license is invalid.", shortName);
                    }
                }
                else if (!customer.IsDisabled)
                {
                    // With no license available the customer is disabled, and the warning is
                    // logged only on that transition.
                    customer.IsDisabled = true;
                    _logger.LogWarning("Customer '{ShortName}' set to disabled because license is not available.", shortName);
                }
            }
            // customer.Id may now be the license's id rather than the stored row's id, so settings
            // are looked up under the license customer.
            var customerSettings = _dbContext.Set<CustomerSettings>().SingleOrDefault(x => x.CustomerId == customer.Id && !x.IsDeleted);
            if (customerSettings == null)
            {
                _logger.LogDebug("Customer settings does not exist for customer '{ShortName}'", shortName);
            }

            // IsMaxOfflineTimeReached treats a missing last connect time as
            // DateTimeOffset.MinValue, so it is true whenever the limit is enabled and set; with
            // MaxOfflineTime 7 and a last connect 10 days ago it is also true. ImageWebData builds
            // a base64 data URI only when both mime type and content exist.
            var customerProfile = new IdentityCustomerProfile
            {
                Id = customer.Id,
                ShortName = customer.ShortName,
                Brand = customer.BrandId,
                Secret = customer.Secret,
                ApexClientId = customer.ApexClientId,
                ApexSecret = customer.ApexSecret,
                CloudBaseUrl = customer.CloudBaseUrl,
                MessageToCustomer = customer.MessageToCustomer,
                TrialExpireDate = customer.IsTrial ? customer.TrialExpiration : null,
                DistributorId = customer.DistributorId,
                Country = customer.CountryCode,
                State = customer.State,
                IsTrialPeriodExpired = customer.IsTrial && customer.TrialExpiration < DateTimeOffset.UtcNow,
                IsMaxOfflineTimeEnabled = customer.IsMaxOfflineTimeEnabled,
                MaxOfflineTime = customer.MaxOfflineTime,
                LastMMAConnectTime = customer.LastMMAConnectTime,
                IsMaxOfflineTimeReached = customer.IsMaxOfflineTimeEnabled && customer.MaxOfflineTime.HasValue && (customer.LastMMAConnectTime ?? DateTimeOffset.MinValue).AddDays(customer.MaxOfflineTime.Value) < DateTimeOffset.UtcNow,
                IsDisabled = customer.IsDisabled,
                ImageWebData = !string.IsNullOrEmpty(customerSettings?.MimeType) && customerSettings.Content != null ? $"data:{customerSettings.MimeType};base64,{System.Convert.ToBase64String(customerSettings.Content)}" : null,
                LegalDocumentsAccepted = customer.LegalDocumentsAccepted,
            };

            return customerProfile;
        }

        /// <inheritdoc/>
        public IQueryable<IIdentityUser> GetUsers()
        {
            // The projection stays a deferred query, so callers can filter it further before it
            // runs; lock and retry fields are not included.
            var users = _dbContext.Set<User>().Select(x => new IdentityUser
            {
                Id = x.Id,
                Name = x.Name,
                FirstName = x.UserName,
                LastName = x.UserSurname,
                Email = x.Email,
                CustomerId = x.CustomerId,
                Password = x.Password,
                ResetPasswordDuringNextLogin = x.ResetPasswordDuringNextLogin,
                Language = x.Language,
                UserType = x.UserType ?? UserType.Standard,
                IsUsePolicyAccepted = x.IsLicenceAccepted,
                LastModified = x.LastModified,
                ValidUntil = x.ValidUntil,
                IsDeleted = x.IsDeleted
            });
            return users;
        }

        /// <inheritdoc/>
        public IQueryable<IIdentityCustomer> GetCustomers()
        {
            // In licensed mode exactly one customer row is expected: Single throws for zero or
            // several, and the result is the license-adjusted profile rather than a projection of
            // the table.
            if (_customerLicenseProvider is not null)
            {
                var shortName = _dbContext.Set<Customer>().Select(x => x.ShortName).Single();
                return new IIdentityCustomerProfile[] { GetCustomerProfile(shortName) }.AsQueryable();
            }
            return _dbContext.Set<Customer>().Select(x => new IdentityCustomer
            {
                Id = x.Id,
                Brand = x.BrandId,
                ShortName = x.ShortName,
                Secret = x.Secret,
                ApexClientId= x.ApexClientId,
                ApexSecret= x.ApexSecret
            });
        }

        /// <inheritdoc/>
        public IQueryable<IIdentityApiKey> GetApiKeys()
        {
            // Soft-deleted keys are filtered out before projection.
            var apiKeys = _dbContext.Set<ApiKey>().Where(x => !x.IsDeleted).Select(x => new IdentityApiKey
            {
                Id = x.Id,
                CustomerId = x.CustomerId,
                Key = x.Key,
                ExpirationDate = x.ExpirationDate
            });
            return apiKeys;
        }

        /// <summary>
        /// Returns four outcomes: all null for an unknown customer, only the customer when the user
        /// is missing, no group when the group is missing, or all values.
        /// </summary>
        private (Customer customer, User user, UserGroup userGroup, bool? isUserAclGenerated) GetUser(System.Linq.Expressions.Expression<Func<User, bool>> userQuery, string shortName)
        {
            var customer = _dbContext.Set<Customer>().SingleOrDefault(x => x.ShortName == shortName);

            if (customer == null)
            {
                // The query expression's text is logged in place of a user name, since only the
                // predicate is known here.
                _logger.LogWarning("Customer '{ShortName}' does not exist for user '{UserName}'", shortName, userQuery.ToString());
                return default;
            }

            // The predicate runs only over this customer's non-deleted users; SingleOrDefault
            // throws if it matches more than one.
            var user = _dbContext.Set<User>().Where(u => u.CustomerId == customer.Id && !u.IsDeleted).SingleOrDefault(userQuery);

            if (user == null)
            {
                _logger.LogWarning("User '{UserName}' not found for customer '{ShortName}'", userQuery.ToString(), shortName);
                return (customer, null, null, null);
            }

            // The ACL flag is computed before the group check, so it is returned even when the
            // group is missing.
            var isUserAclGenerated = _dbContext.Set<UserAcl>().Any(x => x.UserId == user.Id && x.CustomerId == user.CustomerId && !x.IsDeleted);

            if (!isUserAclGenerated)
            {
                _logger.LogWarning("User '{UserName}' for customer '{ShortName}' does not have any ACL generated", user.Name, shortName);
            }

            // The group must belong to the same customer and not be soft-deleted.
            var userGroup = _dbContext.Set<UserGroup>().SingleOrDefault(x => x.Id == user.UserGroupId && x.CustomerId == customer.Id && !x.IsDeleted);

            if (userGroup == null)
            {
                _logger.LogWarning("User group '{GroupId}' does not exists for user '{UserName}' and customer '{ShortName}'", user.UserGroupId, user.Name, shortName);
                return (customer, user, null, isUserAclGenerated);
            }

            return (customer, user, userGroup, isUserAclGenerated);
        }

        /// <inheritdoc/>
        public string[] GetCustomerApiScopes(int customerId)
        {
            IEnumerable<string> apiScopes;
            // The global switch bypasses license and database and grants every flag, still
            // filtered to known API scopes below.
            if (IdentityServerSettings.Instance.Global.EnableAllFeatures)
            {
                apiScopes = FeatureFlags.All;
            }
            else
            {
                string customerFeatures = null;
                if (_customerLicenseProvider is not null)
                {
                    var license = _customerLicenseProvider.GetLicense();
                    // A disabled license contributes no customer features, but the server's own
                    // enabled features below still apply.
                    if (license is not null &&
                        license.GetStatus() != LicenseStatus.Disabled)
                    {
                        customerFeatures = String.Join(';', license.GetFeatureFlags());
                    }
                }
                else
                {
                    // Without a license provider, features come from one setting row keyed by
                    // customer, group id and setting id, as a semicolon-separated list.
                    customerFeatures = _dbContext.Set<SettingValue>()
                    .SingleOrDefault(x => !x.IsDeleted && x.CustomerId == customerId
                        && x.SettingGroupId == "CustomerSettingsGroup" && x.Id == "FeatureFlags")?.Value;
                }
                // Empty entries are dropped, so "A;;B" gives ["A", "B"]; a missing value gives an
                // empty array.
                var customerApiScopes = customerFeatures?.Split(';', StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();
                var ownApiScopes = IdentityServerSettings.Instance.Global.EnabledFeatures ?? Array.Empty<string>();
                // Concat keeps duplicates, so a scope in both lists appears twice in the result.
                apiScopes = customerApiScopes.Concat(ownApiScopes);
            }
            // Only names found in the known API scope list survive; unknown feature flags are
            // silently dropped.
            return apiScopes.Where(x => FeatureFlags.ApiScopes.All.Contains(x)).ToArray();
        }

        /// <inheritdoc/>
        public bool AcceptUsePolicy(string name, string shortName)
        {
            // Going through GetCustomers means that in licensed mode the short name is matched
            // against the license's values.
            var customer = GetCustomers().SingleOrDefault(x => x.ShortName == shortName);

            if (customer == null)
            {
                _logger.LogWarning("Cannot accept use policy. Customer '{ShortName}' does not exist for user '{UserName}'.", shortName, name);
                return false;
            }

            var user = _dbContext.Set<User>().SingleOrDefault(u => u.Name == name && u.CustomerId == customer.Id && !u.IsDeleted);

            if (user == null)
            {
                _logger.LogWarning("Cannot accept use policy. User '{UserName}' not found for customer '{ShortName}'", name, shortName);
                return false;
            }

            if (user.IsLicenceAccepted == false)
            {
                _logger.LogInformation("Accepting use policy for user '{UserName}'.", name);
                // The entity is marked Modified explicitly and Version incremented alongside the
                // accepted flag and audit fields.
                var result = WithSaveChanges(() =>
                {
                    user.IsLicenceAccepted = true;
                    user.LastModified = DateTimeOffset.UtcNow;
                    user.ModifiedBy = "adminportalidentity";
                    user.Version++;
                    _dbContext.Entry(user).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                });
                // A positive saved-row count counts as success.
                return result > 0;
            }

            // An already accepted policy returns true without writing.
            _logger.LogInformation("Use policy for user '{UserName}' already accepted.", name);
            return true;
        }

        /// <inheritdoc/>
        public bool UpdateLoginRetryPolicy(IIdentityUser user, bool isLocked, int invalidLoginAttempts, DateTimeOffset? lockedUntil)
        {
            // Single throws if no active user, or more than one, matches the name within the
            // customer; the passed user's Id is not used.
            var dbUser = _dbContext.Set<User>().Single(x => x.Name == user.Name && x.CustomerId == user.CustomerId && !x.IsDeleted);
            var result = WithSaveChanges(() =>
            {
                // Field values are compared before assignment, but Version and the timestamps are
                // updated on every call, so a save happens even when lock state is unchanged.
                if (dbUser.IsLocked != isLocked)
                {
                    dbUser.IsLocked = isLocked;
                }
                if (dbUser.InvalidLoginAttempts != invalidLoginAttempts)
                {
                    dbUser.InvalidLoginAttempts = invalidLoginAttempts;
                }
                if (dbUser.LockedUntil != lockedUntil)
                {
                    dbUser.LockedUntil = lockedUntil;
                }
                dbUser.Version++;
                dbUser.LastLoginAttempt = DateTimeOffset.UtcNow;
                dbUser.LastModified = DateTimeOffset.UtcNow;
                dbUser.ModifiedBy = "adminportalidentity";
                _dbContext.Entry(dbUser).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
            });
            return result > 0;
        }

        /// <inheritdoc/>
        public bool UpdateUserExternalId(IIdentityUser user, string externalId)
        {
            // A null or empty external id is rejected without touching the database.
            if (string.IsNullOrEmpty(externalId))
            {
                return false;
            }

            var dbUser = _dbContext.Set<User>().Single(x => x.Name == user.Name && x.CustomerId == user.CustomerId && !x.IsDeleted);

            // Avoid updating an already set ID
            if (!string.IsNullOrWhiteSpace(dbUser.ExternalId))
            {
                // Whitespace-only stored ids count as unset, and an existing id is reported as
                // success.
                return true;
            }

            var result = WithSaveChanges(() =>
            {
                dbUser.ExternalId = externalId;
                dbUser.Version++;
                // Linking the external id also stamps LastLoginAttempt along with the audit
                // fields.
                dbUser.LastLoginAttempt = DateTimeOffset.UtcNow;
                dbUser.LastModified = DateTimeOffset.UtcNow;
                dbUser.ModifiedBy = "adminportalidentity";
                _dbContext.Entry(dbUser).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
            });
            return result > 0;
        }
    }
}
