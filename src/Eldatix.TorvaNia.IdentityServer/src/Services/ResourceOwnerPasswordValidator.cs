/*
 * Validates resource owner password grant requests for IdentityServer. It resolves a tenant,
 * checks the customer record for that tenant, then checks the user within it. ValidateAsync drives
 * the sequence. Each helper writes its own failure result into context.Result and returns false,
 * so the caller only has to stop. Only when every check passes does ValidateAsync set a success
 * result that carries the tenant as a claim. All work is synchronous, so completed tasks are
 * returned.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityServer4;
using IdentityServer4.Models;
using IdentityServer4.Validation;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Configuration.Clients;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;

namespace Eldatix.TorvaNia.IdentityServer.Services;
internal class ResourceOwnerPasswordValidator : IResourceOwnerPasswordValidator
{
    private readonly IIdentityDatabaseService _databaseService;
    private readonly IIdentityServerModuleSettings _settings;
    private readonly ILogger<ResourceOwnerPasswordValidator> _logger;

    public ResourceOwnerPasswordValidator(
        IIdentityDatabaseService databaseService,
        IIdentityServerModuleSettings settings,
        ILogger<ResourceOwnerPasswordValidator> logger)
    {
        _databaseService = databaseService;
        _settings = settings;
        _logger = logger;
    }

    /// <summary>
    /// The order matters: a tenant must exist before either lookup, and the customer is checked
    /// before the user, so disabled, transitioning or expired customers are rejected before any
    /// password is compared.
    /// </summary>
    public Task ValidateAsync(ResourceOwnerPasswordValidationContext context)
    {
        _logger.LogDebug(
            "Validating access for user '{UserName}' with acr_values = {AcrValues}",
            context.UserName,
            context.Request.Raw.Get("acr_values"));

        var tenantNullable = GetTenant(context);

        if (tenantNullable is null)
        {
            _logger.LogWarning(
                "Unable to authenticate user '{UserName}' because tenant cannot be obtained from the acr_values.",
                context.UserName);

            // A missing tenant is reported as unauthorized_client, the same error code every other
            // failure in this validator uses.
            context.Result = new GrantValidationResult(TokenRequestErrors.UnauthorizedClient, "Tenant cannot be obtained from the context.");

            return Task.CompletedTask;
        }

        var tenant = tenantNullable!;

        if (!ValidateCustomer(context, tenant))
        {
            return Task.CompletedTask;
        }

        if (!ValidateUser(context, tenant))
        {
            return Task.CompletedTask;
        }

        // On success the subject is the submitted user name and the authentication method is the
        // literal custom. The single cust_name claim carries the resolved tenant, and the local
        // identity provider is recorded as the issuer.
        context.Result = new GrantValidationResult(
            context.UserName,
            "custom",
            new[]
            {
                new Claim("cust_name", tenant)
            },
            IdentityServerConstants.LocalIdentityProvider);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Takes the tenant from acr_values when that parameter is present, otherwise from a backslash
    /// prefix in the user name. Returns null when neither yields one or when parsing throws.
    /// </summary>
    private string? GetTenant(ResourceOwnerPasswordValidationContext context)
    {
        try
        {
            var acrValues = context.Request.Raw.Get("acr_values");
            if (acrValues is not null)
            {
                // Sample: acr_values = "tenant:TorvaNia minlevel:0"
                var tenant = acrValues
                    .Split(new[] { " " }, StringSplitOptions.None)
                    .FirstOrDefault(x => x.Contains("tenant:"))?
                    .Split(new[] { ":" }, StringSplitOptions.None)
                    .LastOrDefault();

                // For the sample, splitting on spaces gives tenant:TorvaNia and minlevel:0. The
                // first token containing tenant: is picked, and splitting it on the colon leaves
                // TorvaNia as the last part. With no such token the null-conditional chain yields
                // null, and because acr_values was present the user-name fallback below is never
                // tried.
                return tenant;
            }

            var userName = context.Request.UserName;
            if (userName?.Contains(@"\") == true)
            {
                // This is a temporary solution until suppliers are migrated to send tenant within the acr_values parameter.
                var tenant = userName.Split(@"\", StringSplitOptions.None).FirstOrDefault();

                return tenant;
            }
        }
        catch (Exception e)
        {
            // Any parsing exception is logged and becomes the null result, which ValidateAsync
            // reports as a missing tenant.
            _logger.LogWarning(e, "Getting of the tenant for user {User} failed.", context.UserName);
        }

        return null;
    }

    /// <summary>
    /// Runs the customer checks in a fixed order and stops at the first failure, setting
    /// context.Result for it: existence, client secret, disabled flag, transitioning state, offline
    /// limit and trial expiry.
    /// </summary>
    private bool ValidateCustomer(ResourceOwnerPasswordValidationContext context, string tenant)
    {
        var customer = _databaseService.GetCustomerProfile(tenant);

        if (customer is null)
        {
            _logger.LogWarning(
                "Unable to authenticate user '{UserName}' because customer '{ShortName}' does not exist.",
                context.UserName,
                tenant);

            context.Result = new GrantValidationResult(TokenRequestErrors.UnauthorizedClient, "Customer cannot be found in the database.");

            return false;
        }

        var customerSecret = context.Request.Secret.Credential as string;
        // The client secret passes if it equals the configured security key, or if its Sha512 form
        // equals the stored customer secret, so the database holds the hashed value.
        if (customerSecret != _settings.Security.SecurityKey && customer.Secret != customerSecret.Sha512())
        {
            _logger.LogWarning(
                "Unable to authenticate user '{UserName}' because provided customer '{ShortName}' secret does not match database secret.",
                context.UserName,
                tenant);

            context.Result = new GrantValidationResult(TokenRequestErrors.UnauthorizedClient, "Wrong client_secret provided.");

            return false;
        }

        if (customer.IsDisabled)
        {
            _logger.LogWarning("Unable to authenticate customer '{ShortName}' because it is disabled.", customer.ShortName);

            context.Result = new GrantValidationResult(TokenRequestErrors.UnauthorizedClient, "Customer is disabled.");

            return false;
        }

        if (customer.State == CustomerState.Transitioning)
        {
            _logger.LogWarning("Unable to authenticate customer '{ShortName}' because it is in transition phase.", customer.ShortName);

            context.Result = new GrantValidationResult(TokenRequestErrors.UnauthorizedClient, "Customer is in transitioning phase.");

            return false;
        }

        // Reaching the maximum offline time only blocks sign-in when this server runs on premise;
        // otherwise the flag is not consulted.
        if (_settings.Connectivity.IsOnPremise &&
            customer.IsMaxOfflineTimeReached)
        {
            _logger.LogWarning(
                "Unable to authenticate customer '{ShortName}' because it reached maximal offline time",
                customer.ShortName);

            context.Result = new GrantValidationResult(TokenRequestErrors.UnauthorizedClient, "Customer license cannot be verified.");

            return false;
        }

        if (customer.IsTrialPeriodExpired)
        {
            _logger.LogWarning(
                "Unable to authenticate customer '{ShortName}' because it has the trial period expired",
                customer.ShortName);

            context.Result = new GrantValidationResult(TokenRequestErrors.UnauthorizedClient, "Customer trial period has expired.");

            return false;
        }

        return true;
    }

    /// <summary>
    /// Looks up the user by name within the tenant, requires an exact password match, and applies
    /// an extra rule for the ERP client.
    /// </summary>
    private bool ValidateUser(ResourceOwnerPasswordValidationContext context, string tenant)
    {
        var user = _databaseService.GetUserProfile(context.UserName, tenant);

        if (user is null)
        {
            _logger.LogWarning(
                "Unable to authenticate user '{UserName}' because the user cannot be found in the database for customer '{ShortName}'.",
                context.UserName,
                tenant);

            context.Result = new GrantValidationResult(TokenRequestErrors.UnauthorizedClient, "User cannot be found in the database.");

            return false;
        }

        // Any result other than PasswordMatchingType.Matching is treated as a wrong password.
        if (user.IsPasswordMatching(context.Password) != PasswordMatchingType.Matching)
        {
            _logger.LogWarning(
                "Unable to authenticate user '{UserName}' for customer '{ShortName}' because of wrong password.",
                user.Name,
                tenant);

            context.Result = new GrantValidationResult(TokenRequestErrors.UnauthorizedClient, "Wrong password provided.");

            return false;
        }

        // Only requests from the ERP client are restricted here: the user needs at least one of
        // the Administrator, ERP or External access flags. Requests from any other client skip
        // this check.
        if (context.Request.Client.ClientId == ErpClient.ClientId &&
            !user.AllowedAccess.HasFlag(AllowedAccess.Administrator) &&
            !user.AllowedAccess.HasFlag(AllowedAccess.ERP) &&
            !user.AllowedAccess.HasFlag(AllowedAccess.External))
        {
            _logger.LogInformation("User '{UserName}' is not allowed to access external interfaces (erp_client).", user.Name);

            context.Result = new GrantValidationResult(TokenRequestErrors.UnauthorizedClient, "Cannot access external interfaces.");

            return false;
        }

        return true;
    }
}
