/*
 * Resolves identity-server users, customers and one-time credentials from the daily-use database
 * context and writes login state back to it. Lookups go through GetUser in a fixed order: the
 * customer is found by short name, then the user by name within that customer, then the user group
 * within the same customer. GetUserProfile turns that triple into a profile with claims, and
 * ConsumeOneTimeAccess builds on it. AcceptUsePolicy, UpdateLoginRetryPolicy and
 * ConsumeOneTimeAccess write through the same context instance that is handed to the base class.
 * Email, external-login and API-key members return null, false or empty results, and
 * GetExternalUserProfile throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Claims;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Data.DailyUse;
using Eldatix.TorvaNia.IdentityServer.Models;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;

namespace Eldatix.TorvaNia.IdentityServer.Services.DailyUse;

internal sealed class IdentityDailyUseDatabaseService : IdentityDatabaseService, IIdentityDatabaseService
{
    /// <summary>
    /// The same context instance is passed to the base constructor, so changes made here and saves
    /// run through WithSaveChanges share one change tracker.
    /// </summary>
    private readonly IdentityDailyUseDbContext _dbContext;
    private readonly ILogger<IdentityDailyUseDatabaseService> _logger;

    public IdentityDailyUseDatabaseService(IdentityDailyUseDbContext dbContext, ILogger<IdentityDailyUseDatabaseService> logger) : base(dbContext, logger)
    {
        _dbContext = dbContext;
        _logger = logger;
    }

    public IIdentityUserProfile ConsumeOneTimeAccess(string key, string password, string shortName)
    {
        // Drops everything up to the first backslash, so a key "DOMAIN\abc" becomes "abc"; a key
        // ending in the backslash, such as "DOMAIN\", is left as it is.
        int indexOfBackSlash = key.IndexOf("\\");
        if (indexOfBackSlash > -1 && key.Length > (indexOfBackSlash + 1))
        {
            key = key.Substring(key.IndexOf("\\") + 1);
        }

        // Deleted credentials are excluded, so a consumed credential no longer matches.
        // SingleOrDefault throws if two live rows share the same key and password.
        var oneTimeCredential = _dbContext.Set<OneTimeCredential>().SingleOrDefault(x => x.Id == key && x.Password == password && x.IsDeleted == false);
        if (oneTimeCredential == null)
        {
            _logger.LogWarning("One time credential not found for key '{Key}' (customer '{ShortName}')", key, shortName);
            return null;
        }

        // If no user view matches, a null name is passed on, and the null check below rejects the
        // result when no profile is built.
        var userView = _dbContext.Set<UserView>().SingleOrDefault(x => x.Id == oneTimeCredential.UserId);
        var userProfile = GetUserProfile(userView?.Name, shortName);
        if (userProfile == null)
        {
            _logger.LogWarning("Profile of the user id = '{UserId}' cannot be found to consume one time credential '{OneTimeCredentialId}' (customer '{ShortName}')", oneTimeCredential.UserId, oneTimeCredential.Id, shortName);
            return null;
        }

        // The profile is found through the caller's short name, so this check rejects a credential
        // issued under a different customer than the one being logged into.
        if (userProfile.CustomerId != oneTimeCredential.CustomerId)
        {
            _logger.LogWarning("One time credential '{OneTimeCredentialId}' and found user profile '{UserName}' customer id mismatch", oneTimeCredential.Id, userProfile.Name);
            return null;
        }

        // Consume one time credential.
        oneTimeCredential.IsDeleted = true;
        // The credential is saved as deleted before the profile is returned, so a second call with
        // the same key and password finds nothing.
        _dbContext.Entry(oneTimeCredential).State = EntityState.Modified;
        _dbContext.SaveChanges();

        ((IdentityUserProfile)userProfile).AuthenticationMethod = oneTimeCredential.Method;
        return userProfile;
    }

    /// <summary>
    /// Returns an untranslated query, so callers' filters run in the database. A name with no
    /// backslash, such as "sync", is typed Service, while "DOMAIN\operator" is Standard.
    /// </summary>
    public IQueryable<IIdentityUser> GetUsers()
    {
        return _dbContext.Set<UserView>()
             .Select(x => new IdentityUser()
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
                 UserType = x.Name.Contains("\\") == false ? UserType.Service : UserType.Standard,
                 IsUsePolicyAccepted = x.IsLicenceAccepted,
                 ValidUntil = x.ValidUntil,
                 LastModified = x.LastModified,
                 IsDeleted = x.IsDeleted,
             });
    }

    /// <summary>
    /// Null here means no profile, the same result as a failed lookup.
    /// </summary>
    public IIdentityUserProfile GetUserProfileByEmail(string email, string shortName)
    {
        // ShopFloorInterface does not support email login
        return null;
    }

    public IIdentityUserProfile GetUserProfileByExternalId(string email, string shortName)
    {
        // ShopFloorInterface does not support external login
        return null;
    }

    /// <summary>
    /// Returns null when any of customer, user or group is missing. An expired lock is reported as
    /// unlocked with zero attempts and no end time, but the stored row is not changed here. For
    /// example, a lock that ended an hour ago reports IsLocked false and InvalidLoginAttempts 0.
    /// </summary>
    public IIdentityUserProfile GetUserProfile(string name, string shortName)
    {
        var (customer, user, userGroup) = GetUser(name, shortName);
        if (customer == null || user == null || userGroup == null)
        {
            return null;
        }

        var isLocked = user.IsLocked;
        if (isLocked)
        {
            // A null LockedUntil makes this comparison false, so a lock without an end time stays
            // in force.
            if (user.LockedUntil < DateTimeOffset.UtcNow)
            {
                _logger.LogInformation("User '{UserName}' was locked by the locked period passed ({LockedUntil}), considering as unlocked", user.Name, user.LockedUntil);
                isLocked = false;
            }
        }

        ICollection<Claim> claims = new List<Claim>()
        {
            new Claim("brand_id", ((int)customer.BrandId).ToString()),
        };
        // The Apex claims are added only when both the id and the secret are present, never one
        // without the other.
        if (customer.ApexClientId != null && customer.ApexSecret != null)
        {
            claims.Add(new Claim("apex_client_id", customer.ApexClientId));
            claims.Add(new Claim("apex_client_secret", customer.ApexSecret));
        }

        if (customer.State == CustomerState.Demo)
        {
            claims.Add(new Claim("demo_mode", "demo"));
        }

        if (!string.IsNullOrEmpty(customer.CloudBaseUrl))
        {
            claims.Add(new Claim("base_url", customer.CloudBaseUrl));
        }

        return new IdentityUserProfile
        {
            Id = user.Id,
            Name = user.Name,
            FirstName = user.UserName,
            LastName = user.UserSurname,
            Email = user.Email,
            CustomerId = customer.CustomerId,
            Role = userGroup.Name,
            UserType = user.Name.Contains("\\") == false ? UserType.Service : UserType.Standard,
            IsUsePolicyAccepted = user.IsLicenceAccepted,
            Password = user.Password,
            ResetPasswordDuringNextLogin = user.ResetPasswordDuringNextLogin,
            Language = user.Language,
            AreAclGenerated = user.IsAclGenerated,
            CanUpdateApplication = () =>
            {
                // This runs only when the delegate is invoked. At that point it queries the
                // privileges through the captured names and this same context.
                return GetCanUpdateApplication(user.Name, userGroup.Name, customer.CustomerId);
            },
            AllowedAccess = AllowedAccess.None | (userGroup.HasAdministratorAccess ? AllowedAccess.Administrator : 0)
                | (userGroup.HasShopFloorInterfaceAccess ? AllowedAccess.ShopFloorInterface : 0),
            IsLocked = isLocked,
            InvalidLoginAttempts = (user.IsLocked && isLocked == false) ? 0 : user.InvalidLoginAttempts,
            LockedUntil = (user.IsLocked && isLocked == false) ? null : user.LockedUntil,
            ValidUntil = user.ValidUntil,
            Claims = claims.ToArray()
        };
    }

    /// <summary>Gets customer settings for identity server process.</summary>
    /// <param name="shortName">Customer short name (required).</param>
    /// <returns>Returns customer profile or null if not found.</returns>
    public IIdentityCustomerProfile GetCustomerProfile(string shortName)
    {
        // SingleOrDefault throws if two customer rows share the same short name.
        var customer = _dbContext.Set<CustomerSettingsView>().SingleOrDefault(x => x.CustomerShortName == shortName);
        if (customer == null)
        {
            _logger.LogWarning("Customer '{ShortName}' does not exist", shortName);
            return null;
        }

        var profile = new IdentityCustomerProfile
        {
            Id = customer.CustomerId,
            ShortName = customer.CustomerShortName,
            Brand = customer.BrandId,
            ApexClientId = customer.ApexClientId,
            ApexSecret = customer.ApexSecret,
            CloudBaseUrl = customer.CloudBaseUrl,
            MessageToCustomer = customer.MessageToCustomer,
            State = customer.State,
            IsDisabled = customer.IsDeleted,
            IsTrialPeriodExpired = customer.IsTrial && customer.TrialExpiration < DateTimeOffset.UtcNow,
            TrialExpireDate = customer.IsTrial ? customer.TrialExpiration : null,
            ImageWebData = !string.IsNullOrEmpty(customer?.MimeType) && customer.Content != null ? $"data:{customer.MimeType};base64,{Convert.ToBase64String(customer.Content)}" : null,
            LegalDocumentsAccepted = customer.LegalDocumentsAccepted,
        };

        return profile;
    }

    /// <summary>
    /// The projection stays a query, so the ShortName filter in AcceptUsePolicy is applied by the
    /// database.
    /// </summary>
    public IQueryable<IIdentityCustomer> GetCustomers()
    {
        return _dbContext.Set<CustomerSettingsView>().Select(x => new IdentityCustomer()
        {
            Id = x.CustomerId,
            Brand = x.BrandId,
            ShortName = x.CustomerShortName,
            // The view holds no customer secret; named here so queries on it translate.
            Secret = null,
            ApexClientId = x.ApexClientId,
            ApexSecret = x.ApexSecret
        });
    }

    /// <summary>
    /// Returns an empty queryable so that callers can still compose queries on it.
    /// </summary>
    public IQueryable<IIdentityApiKey> GetApiKeys()
    {
        // Not supported.
        return Enumerable.Empty<IIdentityApiKey>().AsQueryable();
    }

    /// <summary>
    /// A user-specific entry takes precedence over the role entry. Each Id is the name followed by
    /// the AclType value in parentheses. When neither entry exists, the method returns false and
    /// logs a warning.
    /// </summary>
    private bool GetCanUpdateApplication(string userName, string userGroupName, int customerId)
    {
        var privileges = _dbContext.Set<ShopFloorPrivileges>().SingleOrDefault(x => (string.Equals(x.Id, $"{userName}({AclType.UserName})")) && x.CustomerId == customerId && x.IsDeleted == false);
        if (privileges == null)
        {
            privileges = _dbContext.Set<ShopFloorPrivileges>().SingleOrDefault(x => (string.Equals(x.Id, $"{userGroupName}({AclType.Role})")) && x.CustomerId == customerId && x.IsDeleted == false);
            if (privileges == null)
            {
                _logger.LogWarning("Unable to find shop floor privileges for user name '{UserName}' neither user group '{UserGroupName}' (customer '{CustomerId}')", userName, userGroupName, customerId);
                return false;
            }
        }

        return privileges.CanUpdateSfiApplication;
    }

    /// <summary>
    /// The tuple is filled up to the step that failed, so a null later element shows where the
    /// lookup stopped. GetUserProfile treats any null as not found.
    /// </summary>
    private (CustomerSettingsView Customer, UserView User, UserGroupView UserGroup) GetUser(string userName, string shortName)
    {
        CustomerSettingsView customer = _dbContext.Set<CustomerSettingsView>().SingleOrDefault(x => x.CustomerShortName == shortName);
        if (customer == null)
        {
            _logger.LogWarning("Customer '{ShortName}' does not exist for user '{UserName}'", shortName, userName);
            return (null, null, null);
        }

        // Deleted users are excluded, and the user must belong to the resolved customer, so the
        // same name under another customer does not match.
        UserView user = _dbContext.Set<UserView>().SingleOrDefault(u => u.Name == userName && u.CustomerId == customer.CustomerId && u.IsDeleted == false);
        if (user == null)
        {
            _logger.LogWarning("User '{UserName}' not found for customer '{ShortName}'", userName, shortName);
            return (customer, null, null);
        }

        UserGroupView userGroup = _dbContext.Set<UserGroupView>().SingleOrDefault(x => x.Id == user.UserGroupId && x.CustomerId == customer.CustomerId && x.IsDeleted == false);
        if (userGroup == null)
        {
            _logger.LogWarning("User group '{GroupId}' does not exists for user '{UserName}' and customer '{ShortName}'", user.UserGroupId, userName, shortName);
            return (customer, user, null);
        }

        return (customer, user, userGroup);
    }

    /// <summary>
    /// Returns true without writing when the policy was already accepted. It returns false when the
    /// customer or user is missing.
    /// </summary>
    public bool AcceptUsePolicy(string name, string shortName)
    {
        var customer = GetCustomers().SingleOrDefault(x => x.ShortName == shortName);
        if (customer == null)
        {
            _logger.LogWarning("Cannot accept use policy. Customer '{ShortName}' does not exist for user '{UserName}'.", shortName, name);
            return false;
        }

        UserView user = _dbContext.Set<UserView>().SingleOrDefault(u => u.Name == name && u.CustomerId == customer.Id && u.IsDeleted == false);
        if (user == null)
        {
            _logger.LogWarning("Cannot accept use policy. User '{UserName}' not found for customer '{ShortName}'", name, shortName);
            return false;
        }

        if (user.IsLicenceAccepted == false)
        {
            _logger.LogInformation("Accepting use policy for user '{UserName}'.", name);

            // The result counts as success only when the value returned by WithSaveChanges is
            // above zero.
            return WithSaveChanges(() =>
            {
                user.IsLicenceAccepted = true;
                user.LastModified = DateTimeOffset.UtcNow;
                user.ModifiedBy = "shopfloorinterfaceidentity";
                // Version is incremented on every write, as UpdateLoginRetryPolicy also does.
                user.Version += 1;
                _dbContext.Entry(user).State = EntityState.Modified;
            }) > 0;
        }

        _logger.LogInformation("Use policy for user '{UserName}' already accepted.", name);
        return true;
    }

    /// <summary>
    /// Single throws if the user is missing, deleted or duplicated, so the caller must pass a user
    /// that currently exists.
    /// </summary>
    public bool UpdateLoginRetryPolicy(IIdentityUser user, bool isLocked, int invalidLoginAttempts, DateTimeOffset? lockedUntil)
    {
        UserView dbUser = _dbContext.Set<UserView>().Single(x => x.Name == user.Name && x.CustomerId == user.CustomerId && x.IsDeleted == false);

        return WithSaveChanges(() =>
        {
            // Only values that differ are assigned. However, the entry is marked Modified below,
            // so the whole row is written anyway.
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

            // Version and the timestamps are updated on every call, even when no retry values
            // changed, so the return value reflects that save.
            dbUser.Version += 1;
            dbUser.LastLoginAttempt = DateTimeOffset.UtcNow;
            dbUser.LastModified = DateTimeOffset.UtcNow;
            dbUser.ModifiedBy = "shopfloorinterfaceidentity";
            _dbContext.Entry(dbUser).State = EntityState.Modified;
        }) > 0;
    }

    #region Login with External Credential

    public IIdentityUserProfile GetExternalUserProfile(string email, string shortName)
    {
        // Unlike the other unsupported members, this one throws instead of returning null, so
        // callers must catch NotSupportedException.
        throw new NotSupportedException("External authentication is not supported yet.");
    }

    /// <summary>
    /// Always returns false and stores nothing.
    /// </summary>
    public bool UpdateUserExternalId(IIdentityUser user, string externalId)
    {
        // External authentication is not supported yet.
        return false;
    }

    public string[] GetCustomerApiScopes(int customerId)
    {
        // Returns an empty array for any customer id.
        return Array.Empty<string>();
    }

    #endregion Login with External Credential
}
