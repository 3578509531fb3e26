using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using IdentityServer4.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;

namespace Eldatix.TorvaNia.IdentityServer.Services.Management;

/// <summary>
/// Sign-in to the management portal: local users as the base checks them; an external (Azure
/// AD B2C) identity signs in as the management user of its e-mail address.
/// </summary>
internal sealed class IdentityManagementAuthenticationService : IdentityAuthenticationService, IIdentityAuthenticationService
{
    public IdentityManagementAuthenticationService(IIdentityDatabaseService databaseService, IApplicationApiService applicationApiService, IIdentityServerModuleSettings settings, ILogger<IdentityAuthenticationService> logger)
        : base(databaseService, applicationApiService, settings, logger)
    {
    }

    public Task<AuthenticateResult> AuthenticateExternalAsync(IReadOnlyCollection<Claim> externalIdentityClaims, AuthorizationRequest authorizationRequest, CancellationToken cancellationToken)
    {
        var shortName = authorizationRequest?.Tenant?.ToLower();
        var email = externalIdentityClaims.FirstOrDefault(x => x.Type == "emails")?.Value;
        var customer = DatabaseService.GetCustomerProfile(shortName);
        var user = DatabaseService.GetExternalUserProfile(email, shortName);

        if (customer == null || user == null)
        {
            Logger.LogWarning("Unable to externaly authenticate user '{UserName}' for customer '{ShortName}'", email, shortName);
            return Task.FromResult(AuthenticateResult.Fail(customer == null ? "CustomerNotAvailable" : "NonExistingLocalUser"));
        }

        return Task.FromResult(AuthenticateResult.Success(GetAuthenticationTicket(user, customer)));
    }
}
