/*
 * Issues locally built access tokens for a client, scope and customer, and keeps each in a
 * process-wide cache keyed by client id, raw scope string and customer id. GetAccessTokenAsync
 * first returns a cached token if it still has more than 10 to 15 minutes left. Otherwise it loads
 * the client, builds identity and scope claims, checks every requested scope against the client's
 * allowed scopes, and has the token creation service produce the token string. It then stores that
 * string with an expiry of now plus the client's AccessTokenLifetime. An unknown client or any
 * exception during creation yields null rather than an exception.
 */
using System.Collections.Concurrent;
using System.Security.Claims;
using IdentityModel;
using IdentityServer4;
using IdentityServer4.Configuration;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Stores;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;

namespace Eldatix.TorvaNia.IdentityServer.Services;

internal sealed class ApplicationApiTokenClient : IApplicationApiTokenClient
{
    private readonly IdentityServerOptions _options;
    private readonly ITokenCreationService _tokenCreationService;
    private readonly IClientStore _clientStore;

    private readonly ILogger<ApplicationApiTokenClient> _logger;

    /// <summary>
    /// Static, so all instances share it. The key holds the scope string as passed, so "read write"
    /// and "write read" are separate entries. Entries are only added or replaced, never removed.
    /// </summary>
    private static readonly ConcurrentDictionary<(string ClientId, string Scope, int CustomerId), (string DecryptedToken, DateTimeOffset ExpireTime)> TokenCache = new();

    public ApplicationApiTokenClient(IdentityServerOptions options, ITokenCreationService tokenCreationService, IClientStore clientStore, ILogger<ApplicationApiTokenClient> logger)
    {
        _options = options;
        _tokenCreationService = tokenCreationService;
        _clientStore = clientStore;
        _logger = logger;
    }

    public async Task<string?> GetAccessTokenAsync(IIdentityCustomer customerProfile, string clientId, string scope, CancellationToken cancellationToken)
    {
        // Adds 0 to 5 minutes to the renewal threshold on each call. For example, a token with 12
        // minutes left is reused when this value is below 2 and reissued otherwise.
        var tokenEndpointCallSafetyWindow = Random.Shared.NextDouble() * 5d;

        if (TokenCache.TryGetValue((clientId, scope, customerProfile.Id), out var cachedToken))
        {
            if (cachedToken.ExpireTime > DateTimeOffset.UtcNow.AddMinutes(10d + tokenEndpointCallSafetyWindow))
            {
                _logger.LogInformation("Returning cached local access token (client = '{ClientId}', scope = '{Scope}') for customer '{ShortName}', expires at '{ExpireTime}'",
                    clientId, scope, customerProfile.ShortName, cachedToken.ExpireTime);
                return cachedToken.DecryptedToken;
            }
        }

        try
        {
            // find client

            var client = await _clientStore.FindClientByIdAsync(clientId);
            // A missing client returns null without touching the cache, so the next call looks it
            // up again.
            if (client == null)
            {
                _logger.LogWarning("Client '{ClientId}' not found when generating internal access token (scope = '{Scope}') for customer '{ShortName}'",
                    clientId, scope, customerProfile.ShortName);

                return null;
            }

            var issuerUri = _options.IssuerUri;
            // This exception is caught below, so the caller receives null and a warning is logged.
            if (string.IsNullOrEmpty(issuerUri))
            {
                throw new InvalidOperationException("IssuerUri is not configured in IdentityServerOptions.");
            }

            // The jti is random for every issuance, so two tokens issued for the same key are
            // never identical. The brand goes out as its integer enum value.
            var claims = new List<Claim>
            {
                new("jti", CryptoRandom.CreateUniqueId(16, CryptoRandom.OutputFormat.Hex)),
                new("client_id", clientId),
                new("cust_id", customerProfile.Id.ToString()),
                new("brand_id", ((int)customerProfile.Brand).ToString()),
                new("cust_name", customerProfile.ShortName)
            };

            // Splits on single spaces and drops empty pieces, so "a  b" gives a and b. An empty
            // scope adds no scope claims.
            var scopes = scope.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            foreach (var scopeValue in scopes)
            {
                // One disallowed scope aborts the whole issuance, and nothing is cached.
                if (!client.AllowedScopes.Contains(scopeValue))
                {
                    throw new InvalidOperationException($"Scope '{scopeValue}' is not in the AllowedScopes for client '{clientId}'.");
                }

                claims.Add(new Claim("scope", scopeValue));
            }

            var token = new Token(IdentityServerConstants.TokenTypes.AccessToken)
            {
                ClientId = clientId,
                Issuer = issuerUri,
                Lifetime = client.AccessTokenLifetime,
                Claims = claims
            };

            // IdentityServer4 3.0 gives every access token this static audience.
            token.Audiences.Add($"{issuerUri.TrimEnd('/')}/" + "resources");

            var encryptedToken = await _tokenCreationService.CreateTokenAsync(token);

            _logger.LogInformation("Issuing new local access token (client = '{ClientId}', scope = '{Scope}') for customer '{ShortName}', expires at '{ExpireTime}'",
                clientId, scope, customerProfile.ShortName, DateTimeOffset.UtcNow.AddSeconds(client.AccessTokenLifetime));

            // The lifetime is in seconds. For example, 3600 caches the token for one hour, and it
            // is reused until 10 to 15 minutes before that expiry.
            var cachedValue = (DecryptedToken: encryptedToken, ExpireTime: DateTimeOffset.UtcNow.AddSeconds(client.AccessTokenLifetime));
            // Overwrites any entry a concurrent call stored for the same key and returns the value
            // just written.
            return TokenCache.AddOrUpdate((clientId, scope, customerProfile.Id), cachedValue, (_, _) => cachedValue).DecryptedToken;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Getting of the local access token (client = '{ClientId}', scope = '{Scope}') for customer '{ShortName}' failed",
                clientId, scope, customerProfile.ShortName);
        }

        return null;
    }
}
