/*
 * Extends IdentityServer's default access-token creation: after the base token is built, the
 * caller is resolved to a customer or to a brand-scoped service, and matching claims are added.
 * CreateAccessTokenAsync reads the raw query string and form of the token request. It tries a
 * customer secret, then a query master key, then a master key sent as the form client_secret, then
 * an existing cust_id claim. Only when no cust_id claim exists does it fall back to matching the
 * OAuth client secret against stored customer secrets and then API keys. Locale, apex and ERP
 * scope claims and a telemetry event follow. Validation helpers throw UnauthorizedAccessException,
 * which stops issuance.
 */
using IdentityServer4.Configuration;
using IdentityServer4.Extensions;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Stores;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Extensions;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
using Microsoft.ApplicationInsights;
using Eldatix.TorvaNia.IdentityServer.Configuration.Clients;

namespace Eldatix.TorvaNia.IdentityServer.Services
{
    /// <summary>
    /// Only CreateAccessTokenAsync is overridden, so every other token operation keeps the
    /// DefaultTokenService behavior.
    /// </summary>
    internal sealed class IdentityTokenService : DefaultTokenService
    {
        private readonly IEnvironmentService _environmentService;
        private readonly IIdentityDatabaseService _databaseService;
        /// <summary>
        /// Supplies the master key, the permitted brand list, the on-premise flag and the shared
        /// customer secret that the checks below compare against.
        /// </summary>
        private readonly IIdentityServerModuleSettings _settings;
        /// <summary>
        /// Optional; when no TelemetryClient is injected it stays null and the issuance event is
        /// skipped through the null-conditional call.
        /// </summary>
        private readonly TelemetryClient _telemetryClient;

        /// <summary>
        /// The claims, reference-token, creation, context, clock, key-material and logger services
        /// go to DefaultTokenService, whose Context and Logger members this class uses later.
        /// </summary>
        public IdentityTokenService(
            IEnvironmentService environmentService,
            IIdentityDatabaseService databaseService,
            IClaimsService claimsProvider,
            IReferenceTokenStore referenceTokenStore,
            ITokenCreationService creationService,
            IHttpContextAccessor contextAccessor,
            ISystemClock clock,
            IKeyMaterialService keyMaterialService,
            IdentityServerOptions options, IIdentityServerModuleSettings settings,
            ILogger<IdentityTokenService> logger,
            TelemetryClient telemetryClient = null
        ) : base(claimsProvider, referenceTokenStore, creationService, contextAccessor, clock, keyMaterialService, logger)
        {
            _environmentService = environmentService;
            _databaseService = databaseService;
            _settings = settings;
            _telemetryClient = telemetryClient;
        }

        public override async Task<Token> CreateAccessTokenAsync(TokenCreationRequest request)
        {
            // The base call builds the token from the validated request; the steps after it adjust
            // that token's claims and audiences.
            var token = await base.CreateAccessTokenAsync(request);
            // IdentityServer4 3.0 has no EmitStaticAudienceClaim option; its static audience is added here.
            token.Audiences.Add(token.Issuer.TrimEnd('/') + "/resources");

            // when client is customer, the last one should try to find customer data using client id (build client id using client name + secret)
            // otherwise verify client secret with master key
            //    AND
            // if not customer, and master key is presented together with customer id, get claims using customer id as primary key, otherwise finish
            // if client id is not admin portal, finish
            // get user access from claims, remove user access claim
            // if user access is not admin, remove api scope, finish
            // user access claim is not present, copy admin portal scope to api scope, finish

            HttpRequest httpRequest = Context.HttpContext.Request;
            // The raw query string is read directly because customerId, brandId, customerSecret
            // and masterKey are not standard OAuth token fields.
            string queryString = httpRequest.QueryString.Value;
            // Form is read only for form content types, since Request.Form throws for other
            // bodies.
            IFormCollection form = httpRequest.HasFormContentType ? httpRequest.Form : null;

            IIdentityCustomer customer = null;
            // Stays 0 unless a branch resolves a customer; that 0 then goes into the telemetry
            // event, and the master non-customer path writes it into cust_id.
            int customerId = 0;

            // An empty query gives an empty collection, so the indexer lookups below return null
            // instead of failing; values are decoded as UTF-8.
            var queryData = string.IsNullOrEmpty(queryString)
                ? new NameValueCollection()
                : System.Web.HttpUtility.ParseQueryString(queryString, System.Text.Encoding.UTF8);

            // DescribeQuery masks secret values before they reach the log.
            Logger.LogDebug("Processing access token request with query string = {QueryString}", DescribeQuery(queryData));

            if (queryData["customerSecret"] != null)
            {
                // A customerSecret parameter identifies a customer instance; brand, customer id
                // and secret must all match the stored customer or issuance is rejected.
                Logger.LogDebug("Customer secret provided - assuming customer instance access");

                customerId = int.Parse(queryData["customerId"]);
                
                customer = await _databaseService.GetCustomers().SingleSafeAsync(x => x.Id == customerId);
                string requiredCustomerSecret = customer.Secret;
                // On-premise customers whose row holds no secret fall back to the configured
                // shared CustomerSecret, passed through Sha512() just as the query value is in
                // ThrowIfCustomerSecretIsInvalid.
                if (requiredCustomerSecret == null && _settings.Connectivity.IsOnPremise)
                {
                    requiredCustomerSecret = _settings.Security.CustomerSecret.Sha512();
                }

                // Brand is checked first, then id, then secret, and each failure throws with its
                // own message.
                ThrowIfBrandIdIsInvalid(queryData, (int)customer.Brand);
                ThrowIfCustomerIdIsInvalid(queryData, customer.Id);
                ThrowIfCustomerSecretIsInvalid(queryData, requiredCustomerSecret);

                AddCustomerClaims(token, customer);
            }
            else if (queryData["masterKey"] != null && queryData["customerId"] != null && queryData["masterKey"] == _settings.Security.MasterKey)
            {
                customerId = int.Parse(queryData["customerId"]);
                // Master key in the query: a positive customerId gives access to that customer
                // after a brand check, while zero or a negative id gives brand-only claims.
                if (customerId > 0)
                {
                    Logger.LogDebug("Master key with customer ID provided - assuming cloud service access to customer data");

                    customer = await _databaseService.GetCustomers().SingleSafeAsync(x => x.Id == customerId);
                    ThrowIfBrandIdIsInvalid(queryData, (int)customer.Brand);
                    AddCustomerClaims(token, customer);
                }
                else
                {
                    // Example: customerId=0 and brandId=1,2 with configured brands {2,3} yields
                    // cust_id 0 and one brand_id claim of 2.
                    AddMasterNonCustomerClaims(token, queryData, customerId);
                }
            }
            else if (IsFormClientSecretMasterKey(form, queryData, out customerId))
            {
                // Master key in the form client_secret; unlike the query path, the brand check
                // runs only when the query carries brandId.
                if (customerId > 0)
                {
                    Logger.LogDebug("Master key with customer ID provided - assuming cloud service access to customer data");

                    customer = await _databaseService.GetCustomers().SingleSafeAsync(x => x.Id == customerId);

                    if (queryData["brandId"] != null)
                    {
                        ThrowIfBrandIdIsInvalid(queryData, (int)customer.Brand);
                    }

                    AddCustomerClaims(token, customer);
                }
                else
                {
                    AddMasterNonCustomerClaims(token, queryData, customerId);
                }
            }
            else if(HasCustomerClaim(token))
            {
                // The base token already has cust_id, so its value becomes customerId for the ERP
                // scope lookup and telemetry; Single throws if more than one cust_id claim exists.
                customerId = int.Parse(token.Claims.Single(x=> string.Equals(x.Type, "cust_id")).Value);
            }
            
            // No branch identified the caller, so the OAuth client secret itself is tried, first
            // as a customer secret and then as an API key.
            if (!HasCustomerClaim(token))
            {
                // Credential is an object; its text form is used, or null when no credential was
                // presented.
                var clientSecret = request.ValidatedRequest.Secret.Credential?.ToString();
                var hash = clientSecret.Sha512();

                if (hash != null)
                {
                    var possibleCustomers = await _databaseService.GetCustomers().Where(x => x.Secret == hash).ToArraySafeAsync();
                    // Exactly one customer with this stored hash identifies the caller; no match
                    // moves on to API keys, and several matches reject the request as ambiguous.
                    if (possibleCustomers.Length == 1)
                    {
                        customer = possibleCustomers[0];
                        customerId = customer.Id;
                        AddCustomerClaims(token, customer);
                    }
                    else if (possibleCustomers.Length > 1)
                    {
                        throw new UnauthorizedAccessException("Not unique customer secret.");
                    }
                }

                // standard - Basic authorization with name=ApiKeyId & password=ApiKey
                if (!HasCustomerClaim(token) && clientSecret != null)
                {
                    // The key must match exactly and be unexpired, where a null ExpirationDate
                    // means it never expires.
                    var validCustomerApiKey = await _databaseService.GetApiKeys().Where(x => 
                        x.Key == clientSecret
                        &&
                        (x.ExpirationDate == null || x.ExpirationDate > DateTimeOffset.UtcNow)
                    ).SingleOrDefaultSafeAsync();
                    
                    if (validCustomerApiKey != null)
                    {
                        customer = await _databaseService.GetCustomers().SingleSafeAsync(x => x.Id == validCustomerApiKey.CustomerId);
                        customerId = customer.Id;

                        AddCustomerClaims(token, customer);
                        // Adds a name claim so the token shows which API key was used, in masked
                        // form.
                        AddUserNameClaim(token, validCustomerApiKey);
                    }
                }
            }

            // The ids, notification and synchronization clients never get locale or apex claims;
            // other clients get them only when a customer was resolved, and customer?.Id > 0 is
            // false when customer is null.
            if (
                token.ClientId != IdsClient.ClientId 
                && token.ClientId != NotificationClient.ClientId 
                && token.ClientId != SynchronizationClient.ClientId 
                && customer?.Id > 0
            )
            {
                // setting lang claim
                var cultureInfo = await _environmentService.GetCultureInfoAsync(customer.ShortName);
                // The culture is looked up from the customer's ShortName.
                token.Claims.Add(new Claim("locale", cultureInfo.Name));

                // if erp service available for customer
                if(customer.ApexClientId != null && customer.ApexSecret != null)
                {
                    // Both apex values are added only when both are present, so a token never
                    // carries just one of them.
                    token.Claims.Add(new Claim("apex_client_id", customer.ApexClientId));
                    token.Claims.Add(new Claim("apex_client_secret", customer.ApexSecret));
                }
            }

            // The ERP client gets openid and admin_portal_api scopes, the api scope unless the
            // user's allowed access excludes ERP, and the customer's configured scopes.
            if (token.ClientId == ErpClient.ClientId)
            {
                AddScopeClaim(token, "openid");
                AddScopeClaim(token, "admin_portal_api");

                // Reading this claim also removes it from the token; a missing claim returns null,
                // which still grants the api scope.
                var userAllowedAccessClaim = GetUserAllowedAccessClaim(token);
                if (userAllowedAccessClaim == null || userAllowedAccessClaim.Value.HasFlag(AllowedAccess.ERP))
                {
                    AddScopeClaim(token, "api");
                }

                if (customerId > 0)
                {
                    // Customer scopes go through AddScopeClaim, so any scope already present is
                    // not duplicated.
                    var apiScopes = _databaseService.GetCustomerApiScopes(customerId);

                    if (apiScopes != null)
                    {
                        foreach (var scope in apiScopes)
                        {
                            AddScopeClaim(token, scope);
                        }
                    }
                }
            }

            // log event for application insight analitics ACCESS_TOKEN_ISSUED, for monitoring purpose
            _telemetryClient?
                .TrackEvent("access_token_issued", 
                    properties: new Dictionary<string, string>
                    {
                        ["operation_Id"] = System.Diagnostics.Activity.Current?.RootId ?? System.Diagnostics.Activity.Current?.Id ?? Context.HttpContext?.TraceIdentifier,
                        ["traceId"] = System.Diagnostics.Activity.Current?.TraceId.ToString(),
                        ["x-selvovel-client_id"] = token.ClientId,
                        ["x-selvovel-customer_id"] = customerId.ToString()
                    }, 
                    metrics: null
                );

            // The token carries every claim added above; when no customer was resolved, the
            // telemetry event records customer id 0.
            return token;
        }

        // For internal service to service with custom master key as client secret, with customer id in form body
        private bool IsFormClientSecretMasterKey(IFormCollection form, NameValueCollection query, out int customerId)
        {
            // Needs client_secret in the form plus a customerId, taken from the form first and
            // then from the query.
            if (form != null && form.ContainsKey("client_secret"))
            {
                var es = form["client_secret"].ToString();
                var customerIdString = form.ContainsKey("customerId")
                    ? form["customerId"].ToString()
                    : query["customerId"];

                if (
                    !string.IsNullOrEmpty(es) &&
                    !string.IsNullOrEmpty(customerIdString) &&
                    es == _settings.Security.MasterKey
                )
                {
                    // customerId is parsed only after the secret matches the master key; a zero
                    // value leads the caller to brand-only claims.
                    customerId = int.Parse(customerIdString);

                    return true;
                }
            }

            // The out parameter must be set on every path; 0 together with false means no
            // master-key form request.
            customerId = 0;

            return false;
        }

        private static bool HasCustomerClaim(Token token)
        {
            // cust_id is the marker for an identified caller; the master non-customer path adds
            // cust_id 0, which also counts.
            return token.Claims.Any(x => x.Type == "cust_id");
        }

        private static AllowedAccess? GetUserAllowedAccessClaim(Token token)
        {
            // Only the first user_allowed_access claim is read and removed.
            Claim claim = token.Claims.FirstOrDefault(x => x.Type == "user_allowed_access");

            if (claim != null)
            {
                // The finally block removes the claim on both return paths, so a second call
                // returns null.
                try
                {
                    // A numeric value is cast to AllowedAccess, and any non-numeric value becomes
                    // AllowedAccess.None.
                    if (int.TryParse(claim.Value, out int value))
                    {
                        return (AllowedAccess)value;
                    }

                    return AllowedAccess.None;
                }
                finally
                {
                    token.Claims.Remove(claim);
                }
            }

            return null;
        }

        private void AddMasterNonCustomerClaims(Token token, NameValueCollection query, int customerId)
        {
            Logger.LogDebug("Master key without customer ID provided - assuming cloud service access to non customer specific data");

            // Only brands that are both requested and configured survive; an empty intersection
            // rejects the request.
            int[] brandIds = GetBrands(query).Intersect(_settings.Security.Brands).ToArray();
            if (!brandIds.Any())
            {
                throw new UnauthorizedAccessException("Missing or invalid brand ID.");
            }

            // cust_id carries the id that was passed in, zero or negative, so HasCustomerClaim
            // treats the caller as identified.
            token.Claims.Add(new Claim("cust_id", customerId.ToString()));
            foreach (var brandId in brandIds)
            {
                token.Claims.Add(new Claim("brand_id", brandId.ToString()));
            }
        }

        private static void AddCustomerClaims(Token token, IIdentityCustomer customer)
        {
            token.Claims.Add(new Claim("cust_id", customer.Id.ToString()));
            // The brand is written as the integer value of the enum, matching what GetBrands
            // parses from brandId.
            token.Claims.Add(new Claim("brand_id", ((int)customer.Brand).ToString()));
            token.Claims.Add(new Claim("cust_name", customer.ShortName));
        }

        private static void AddUserNameClaim(Token token, IIdentityApiKey apiKey)
        {
            // A null or blank key adds no name claim.
            if (string.IsNullOrWhiteSpace(apiKey?.Key))
            {
                return;
            }

            // Example: key "abcdef123" becomes "*f123".
            string asterisked = apiKey.Key.Length > 4 ? "*" + apiKey.Key[^4..] : apiKey.Key;
            token.Claims.Add(new Claim("name", asterisked));
        }

        private static void AddScopeClaim(Token token, string claimValue)
        {
            // A scope counts as present only when both type and value match; a null value is
            // stored as an empty string.
            var alreadyExists = token.Claims.FirstOrDefault(x => x.Type == "scope" && x.Value == claimValue);
            if (alreadyExists == null)
            {
                token.Claims.Add(new Claim("scope", claimValue ?? ""));
            }
        }

        private IReadOnlyCollection<int> GetBrands(NameValueCollection query)
        {
            // Example: "1,x,,3" gives [1,3]; empty entries are dropped, unparsable ones become -1
            // and are filtered out, so a literal -1 is dropped too.
            var brands = query["brandId"]?
                .Split(",", StringSplitOptions.RemoveEmptyEntries)
                .Select(x => int.TryParse(x, out int value) ? value : -1)
                .Where(x => x != -1)
                .ToArray();

            // A missing brandId gives an empty array, which the callers treat as invalid.
            return brands ?? Array.Empty<int>();
        }

        private static string DescribeQuery(NameValueCollection query)
        {
            // Produces "key: value | key: value"; secret keys are matched case-insensitively and
            // shown as ***.
            return string.Join(" | ", query.AllKeys.Select(y => y + ": " + (IsSecretQueryKey(y) ? "***" : query.Get(y))));
        }

        private static bool IsSecretQueryKey(string key)
        {
            return string.Equals(key, "customerSecret", StringComparison.OrdinalIgnoreCase)
                || string.Equals(key, "masterKey", StringComparison.OrdinalIgnoreCase)
                || string.Equals(key, "client_secret", StringComparison.OrdinalIgnoreCase);
        }

        private void ThrowIfBrandIdIsInvalid(NameValueCollection query, int requiredBrandId)
        {
            // All four conditions are checked before a single throw, so only one warning is
            // logged. Example: brandId=1,2, customer brand 2, configured {2} passes, but customer
            // brand 3 fails.
            var isValid = true;

            var brands = GetBrands(query);
            if (!brands.Any())
            {
                isValid = false;
            }

            // check if at least one of the query brands is valid
            if (!_settings.Security.Brands.Intersect(brands).Any())
            {
                isValid = false;
            }

            // check if validation brandId is one of query brands
            if (!brands.Contains(requiredBrandId))
            {
                isValid = false;
            }

            // check if brandId can be found in service settings brands
            if (!_settings.Security.Brands.Contains(requiredBrandId))
            {
                isValid = false;
            }

            if (!isValid)
            {
                Logger.LogWarning("Invalid query string for service authentication: {QueryString}", DescribeQuery(query));

                throw new UnauthorizedAccessException("Missing or invalid brand ID.");
            }
        }

        private void ThrowIfCustomerIdIsInvalid(NameValueCollection query, int requiredCustomerId)
        {
            // customerId must be present, parse as an integer and equal the stored customer id.
            if (
                query["customerId"] == null ||
                !int.TryParse(query["customerId"], out var customerId) || customerId != requiredCustomerId
            )
            {
                Logger.LogWarning("Invalid query string for service authentication: {QueryString}, required customer id: {RequiredCustomerId}", DescribeQuery(query), requiredCustomerId);

                throw new UnauthorizedAccessException("Missing or invalid customer ID.");
            }
        }

        private void ThrowIfCustomerSecretIsInvalid(NameValueCollection query, string requiredCustomerSecret)
        {
            // A null required secret always rejects, so customer-secret access needs a stored
            // secret or the on-premise fallback.
            if (
                requiredCustomerSecret == null ||
                query["customerSecret"] == null ||
                query["customerSecret"].Sha512() != requiredCustomerSecret
            )
            {
                Logger.LogWarning("Invalid query string for service authentication: {QueryString}", DescribeQuery(query));

                throw new UnauthorizedAccessException("Missing or invalid customer secret.");
            }
        }
    }
}
