/*
 * Validates client secrets on IdentityServer token requests, adding a per-customer check in front
 * of IdentityServer4's hashed shared-secret comparison. If a shared secret arrives that differs
 * from the configured module security key, the code reads the request form's acr_values for a
 * "tenant:" entry. It then hashes the credential with Sha512 and compares it with the stored
 * secret of the customer that has that short name, failing at once on a mismatch. Otherwise, or
 * after a match, the secret goes to HashedSharedSecretValidator against the client's secrets, and
 * any failure is logged.
 */
using IdentityServer4;
using IdentityServer4.Models;
using IdentityServer4.Validation;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Extensions;

namespace Eldatix.TorvaNia.IdentityServer.Services;

internal sealed class IdentityHashedSecretValidator : ISecretValidator
{
    #region Fields

    private readonly IIdentityDatabaseService _databaseService;
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IIdentityServerModuleSettings _settings;
    private readonly ILogger<IdentityHashedSecretValidator> _logger;
    private readonly HashedSharedSecretValidator _hashedSharedSecretValidator;

    #endregion

    #region Constructors

    public IdentityHashedSecretValidator(
        IIdentityDatabaseService databaseService,
        IHttpContextAccessor httpContextAccessor,
        IIdentityServerModuleSettings settings,
        ILoggerFactory loggerFactory,
        ILogger<IdentityHashedSecretValidator> logger)
    {
        _databaseService = databaseService;
        _httpContextAccessor = httpContextAccessor;
        _settings = settings;
        _logger = logger;

        // Built here rather than injected, so it logs under its own category from the given
        // factory.
        _hashedSharedSecretValidator = new HashedSharedSecretValidator(loggerFactory.CreateLogger<HashedSharedSecretValidator>());
    }

    #endregion

    /// <summary>
    /// A credential equal to the configured security key skips the customer check, but every path
    /// still has to pass the hashed shared-secret check.
    /// </summary>
    public async Task<SecretValidationResult> ValidateAsync(IEnumerable<Secret> secrets, ParsedSecret parsedSecret)
    {
        // Check whether the received secret is a shared secret or a customer secret
        if (parsedSecret?.Type == IdentityServerConstants.ParsedSecretTypes.SharedSecret && parsedSecret?.Credential?.ToString() != _settings.Security.SecurityKey)
        {
            var credential = parsedSecret.Credential?.ToString();
            // Needs a live HTTP request from the accessor, because the tenant hint comes only from
            // the posted form.
            var form = await _httpContextAccessor.HttpContext.Request.ReadFormAsync();

            // Takes the first space-separated acr_values value containing "tenant:" in any case and splits it on
            // ':', e.g. "tenant:acme" gives ["tenant", "acme"].
            var requestedCustomerShortName = form.FirstOrDefault(x => x.Key == "acr_values").Value
                .SelectMany(x => x?.Split(' ', StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>())
                .FirstOrDefault(x => x.ToLower().Contains("tenant:"))?.Split(":");

            // With no "tenant:" entry in acr_values, the customer check is skipped entirely.
            if (requestedCustomerShortName != null)
            {
                // Only exactly two parts yield a short name, so "tenant:acme:x" gives null.
                var customerShortName = requestedCustomerShortName.Length == 2 ? requestedCustomerShortName[1] : null;
                var hashedCredential = credential.Sha512();

                _logger.LogDebug("Validating provided customer secret '{Secret}' against customer shortname '{ShortName}'", hashedCredential, customerShortName);

                var customer = await _databaseService.GetCustomers()
                    .Where(x => x.ShortName == customerShortName)
                    .SingleOrDefaultSafeAsync();

                // A missing customer is compared as a null Secret.
                if (customer?.Secret != hashedCredential)
                {
                    _logger.LogWarning("Customer secret / api key '{Secret}' does not match provided customer shortname '{ShortName}'", hashedCredential, customerShortName);
                    return new SecretValidationResult
                    {
                        Success = false,
                        Error = "CustomerSecretDoesNotMatchCustomerShortName",
                        ErrorDescription = "Customer secret doest not match provided customer shortname"
                    };
                }
            }
        }

        // Reached for the security key, for non-shared-secret types, when no tenant is named, and
        // after a customer match.
        var result = await _hashedSharedSecretValidator.ValidateAsync(secrets, parsedSecret);

        if (!result.Success)
        {
            _logger.LogWarning("Invalid customer secret ({Error}/{ErrorDescription}).",
                result.Error, result.ErrorDescription);
        }

        return result;
    }
}
