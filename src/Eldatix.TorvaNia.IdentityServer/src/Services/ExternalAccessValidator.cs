/*
 * Decides whether the claims of an external login grant access to a given customer, reading each
 * rule from one comma-separated claim. IsAccessAllowedForCustomerByCustomerIdClaim checks only the
 * customer id list. IsAccessAllowedForCustomer uses that list alone when it is present. Otherwise
 * it applies the brand, distributor and country lists in turn, each only when non-empty, and then
 * requires at least one such list or an "extension_Accessforall" value of true. Every claim is
 * read with SingleOrDefault, so a repeated claim type throws instead of returning a result. The
 * logger may be null, so every log call is null-conditional.
 */
using System.Security.Claims;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Contracts;

namespace Eldatix.TorvaNia.IdentityServer.Services;

internal sealed class ExternalAccessValidator
{
    private readonly ILogger _logger;

    public ExternalAccessValidator(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Returns null when the claim is missing. Pieces are not trimmed, so "1, 2" yields "1" and "
    /// 2", and customer 2 would not match.
    /// </summary>
    private string[]? GetAllowedCustomerIds(IReadOnlyCollection<Claim> externalIdentityClaims)
    {
        return externalIdentityClaims.SingleOrDefault(x => x.Type == "extension_CustomerID")?.Value
            ?.Split(',', StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Exact string comparison with the id's decimal text, so "07" does not match id 7.
    /// </summary>
    private bool CheckAccessToCustomerByCustomerIdClaim(IIdentityCustomerProfile customer, string[] allowedCustomerIds)
    {
        _logger?.LogInformation("Checking external authentication access to customer '{Customer}' based on customer ids claim {ClaimValue}.",
            customer.ShortName, string.Join(",", allowedCustomerIds));

        return allowedCustomerIds.Contains(customer.Id.ToString());
    }

    /// <summary>
    /// A missing or empty id list denies access; unlike IsAccessAllowedForCustomer there is no
    /// fallback to other claims.
    /// </summary>
    public bool IsAccessAllowedForCustomerByCustomerIdClaim(IIdentityCustomerProfile customer, IReadOnlyCollection<Claim> externalIdentityClaims)
    {
        var allowedCustomerIdsClaimContainsValue = GetAllowedCustomerIds(externalIdentityClaims);

        return allowedCustomerIdsClaimContainsValue is not null
               && allowedCustomerIdsClaimContainsValue.Any()
               && CheckAccessToCustomerByCustomerIdClaim(customer, allowedCustomerIdsClaimContainsValue);
    }

    public bool IsAccessAllowedForCustomer(IIdentityCustomerProfile customer, IReadOnlyCollection<Claim> externalIdentityClaims)
    {
        var allowedCustomerIdsClaimContainsValue = GetAllowedCustomerIds(externalIdentityClaims);

        if (allowedCustomerIdsClaimContainsValue is not null && allowedCustomerIdsClaimContainsValue.Any())
        {
            // if any customer id claims are present in external login identity claims, access is checked only by customer ids

            return CheckAccessToCustomerByCustomerIdClaim(customer, allowedCustomerIdsClaimContainsValue);
        }

        // ... or the old-fashioned way ...

        var allowedBrandsClaimContainsValue = externalIdentityClaims.SingleOrDefault(x => x.Type == "extension_Accessforbrands")?.Value
            ?.Split(',', StringSplitOptions.RemoveEmptyEntries);
        if (allowedBrandsClaimContainsValue is not null && allowedBrandsClaimContainsValue.Any())
        {
            _logger?.LogInformation("Checking external authentication access to customer '{Customer}' based on access for brands claim {ClaimValue}.",
                customer.ShortName, string.Join(",", allowedBrandsClaimContainsValue));

            // Brands are compared as the integer value of the enum, for example "3".
            if (!allowedBrandsClaimContainsValue.Contains(((int)customer.Brand).ToString()))
            {
                return false;
            }
        }

        var allowedDistributorsClaimContainsValue = externalIdentityClaims.SingleOrDefault(x => x.Type == "extension_Accessfordistributors")?.Value
            ?.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => x.ToLower()).ToArray();
        if (allowedDistributorsClaimContainsValue is not null && allowedDistributorsClaimContainsValue.Any())
        {
            _logger?.LogInformation("Checking external authentication access to customer '{Customer}' based on access for distributors claim {ClaimValue}.",
                customer.ShortName, string.Join(",", allowedDistributorsClaimContainsValue));

            // Prefix match after lowercasing both sides, so a claim value "de" admits distributor
            // "DE01". A customer with no DistributorId is rejected whenever this list is present.
            if (!allowedDistributorsClaimContainsValue.Any(x => customer.DistributorId?.ToLower().StartsWith(x) ?? false))
            {
                return false;
            }
        }

        var allowedCountriesClaimContainsValue = externalIdentityClaims.SingleOrDefault(x => x.Type == "extension_Accessforcountries")?.Value
            ?.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => x.ToLower()).ToArray();
        if (allowedCountriesClaimContainsValue is not null && allowedCountriesClaimContainsValue.Any())
        {
            _logger?.LogInformation("Checking external authentication access to customer '{Customer}' based on access for countries claim {ClaimValue}.",
                customer.ShortName, string.Join(",", allowedCountriesClaimContainsValue));

            // Exact lowercase match. A customer with no Country is rejected whenever this list is
            // present, because the split list never contains null.
            if (!allowedCountriesClaimContainsValue.Contains(customer.Country?.ToLower()))
            {
                return false;
            }
        }

        var allowedAllClaimContainsValue = externalIdentityClaims.SingleOrDefault(x => x.Type == "extension_Accessforall")?.Value;

        // Passing the filters alone is not enough, and at least one non-empty list or a true
        // Accessforall value must exist. bool.TryParse ignores case, so "True" counts, while a
        // missing or unparsable value does not. For example, claims carrying only Accessforall
        // "false" end in denial.
        if ((allowedCustomerIdsClaimContainsValue is not null && allowedCustomerIdsClaimContainsValue.Any())
            || (allowedBrandsClaimContainsValue is not null && allowedBrandsClaimContainsValue.Any())
            || (allowedDistributorsClaimContainsValue is not null && allowedDistributorsClaimContainsValue.Any())
            || (allowedCountriesClaimContainsValue is not null && allowedCountriesClaimContainsValue.Any())
            || (bool.TryParse(allowedAllClaimContainsValue, out var isAccessForAllowedEmails) && isAccessForAllowedEmails))
        {
            // Logs the values of every external claim, not only those used in the decision.
            _logger?.LogInformation("Allowing access to the customer '{Customer}' based on claims: {Claims}",
                customer.ShortName, string.Join(" | ", externalIdentityClaims.Select(x => x.Value)));
        }
        else
        {
            _logger?.LogInformation("No claim is allowing external access to the '{Customer}' ({Claims}).",
                customer.ShortName, string.Join(" | ", externalIdentityClaims.Select(x => x.Value)));

            return false;
        }

        return true;
    }
}
