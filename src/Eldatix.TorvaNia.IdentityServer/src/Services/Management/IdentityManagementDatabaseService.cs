using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Data.Management;
using Eldatix.TorvaNia.IdentityServer.Models;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;

namespace Eldatix.TorvaNia.IdentityServer.Services.Management;

/// <summary>
/// The management portal's users and customers (schema "Management"). Its users are the
/// portal's administrators; they have no ACL, API keys, one-time access or use policy.
/// </summary>
internal sealed class IdentityManagementDatabaseService : IdentityDatabaseService, IIdentityDatabaseService
{
    private readonly IdentityManagementDbContext _dbContext;
    private readonly ILogger<IdentityManagementDatabaseService> _logger;

    public IdentityManagementDatabaseService(IdentityManagementDbContext dbContext, ILogger<IdentityManagementDatabaseService> logger)
        : base(dbContext, logger)
    {
        _dbContext = dbContext;
        _logger = logger;
    }

    public IQueryable<IIdentityUser> GetUsers()
    {
        return _dbContext.Set<User>().Select(x => new IdentityUser
        {
            Id = x.Id,
            Name = x.Name,
            Email = x.Email,
            Password = x.Password,
            UserType = UserType.Standard,
            IsUsePolicyAccepted = true,
            LastModified = x.LastModified,
            IsDeleted = x.IsDeleted
        });
    }

    public IIdentityUserProfile GetUserProfile(string name, string shortName)
    {
        return ToProfile(_dbContext.Set<User>().SingleOrDefault(x => x.Name == name && !x.IsDeleted));
    }

    public IIdentityUserProfile GetExternalUserProfile(string email, string shortName)
    {
        return GetUserProfileByEmail(email, shortName);
    }

    public IIdentityUserProfile GetUserProfileByEmail(string email, string shortName)
    {
        return ToProfile(_dbContext.Set<User>().FirstOrDefault(x => x.Email == email && !x.IsDeleted));
    }

    public IIdentityUserProfile GetUserProfileByExternalId(string externalId, string shortName)
    {
        return null;
    }

    public IQueryable<IIdentityCustomer> GetCustomers()
    {
        return _dbContext.Set<Customer>().Select(x => new IdentityCustomer
        {
            Id = x.InternalId,
            Brand = x.BrandId,
            ShortName = x.ShortName,
            Secret = x.Secret,
            ApexClientId = x.ApexClientId,
            ApexSecret = x.ApexSecret
        });
    }

    public IIdentityCustomerProfile GetCustomerProfile(string shortName)
    {
        var customer = _dbContext.Set<Customer>().SingleOrDefault(x => x.ShortName == shortName);
        if (customer == null)
        {
            _logger.LogWarning("Customer '{ShortName}' does not exist.", shortName);
            return null;
        }

        return new IdentityCustomerProfile
        {
            Id = customer.InternalId,
            Brand = customer.BrandId,
            ShortName = customer.ShortName,
            Secret = customer.Secret,
            ApexClientId = customer.ApexClientId,
            ApexSecret = customer.ApexSecret,
            IsDisabled = customer.IsDisabled,
            State = CustomerState.Live,
            LegalDocumentsAccepted = DateTimeOffset.MinValue
        };
    }

    public IQueryable<IIdentityApiKey> GetApiKeys()
    {
        return Enumerable.Empty<IIdentityApiKey>().AsQueryable();
    }

    public IIdentityUserProfile ConsumeOneTimeAccess(string key, string password, string shortName)
    {
        return null;
    }

    public bool AcceptUsePolicy(string name, string shortName)
    {
        return true;
    }

    public bool UpdateLoginRetryPolicy(IIdentityUser user, bool isLocked, int invalidLoginAttempts, DateTimeOffset? lockedUntil)
    {
        return true;
    }

    public bool UpdateUserExternalId(IIdentityUser user, string externalId)
    {
        return false;
    }

    public string[] GetCustomerApiScopes(int customerId)
    {
        return Array.Empty<string>();
    }

    private static IIdentityUserProfile ToProfile(User user)
    {
        return user == null ? null : new IdentityUserProfile
        {
            Id = user.Id,
            Name = user.Name,
            Email = user.Email,
            Password = user.Password,
            UserType = UserType.Standard,
            IsUsePolicyAccepted = true,
            LastModified = user.LastModified,
            AreAclGenerated = true,
            AllowedAccess = AllowedAccess.Administrator,
            Claims = Array.Empty<System.Security.Claims.Claim>()
        };
    }
}
