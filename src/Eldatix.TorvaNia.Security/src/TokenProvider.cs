/*
 * Base for token providers. Subclasses build a token endpoint URI and call
 * GetClientCredentialsTokenResponseAsync. That method returns a cached token while it is more than
 * ten minutes from expiry, and otherwise requests a new one with the client-credentials grant. A
 * failed response throws TokenProviderException and is not cached. The cache is static, so every
 * instance of every subclass shares it.
 */
namespace Eldatix.TorvaNia.Security
{
    using System;
    using System.Collections.Concurrent;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    using IdentityModel.Client;

    using Eldatix.TorvaNia.Security.Contracts;
    using Eldatix.TorvaNia.Security.Extensions;
    using Eldatix.TorvaNia.Security.Proxy;

    internal abstract class TokenProvider : ITokenProvider
    {
        /// <summary>
        /// Keyed by client, scope and the full URI, compared ignoring case, so each customer and
        /// brand combination in the URI gets its own entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, CachedAccessToken> TokenResponseCache
            = new ConcurrentDictionary<string, CachedAccessToken>(StringComparer.InvariantCultureIgnoreCase);

        protected readonly string _authBaseUri;

        protected abstract Task<TokenResponse> GetTokenResponseAsync(string clientId, string scope, CancellationToken token);

        protected static async Task<TokenResponse> GetClientCredentialsTokenResponseAsync(string uri, string clientId, string secret, string scope, CancellationToken cancellationToken)
        {
            string tokenCacheKey = $"{clientId}@{scope}@{uri}";
            // An expired entry is not removed here; it is overwritten after the next successful
            // request.
            if (TokenResponseCache.TryGetValue(tokenCacheKey, out CachedAccessToken cachedAccessToken) && cachedAccessToken.ExpireTime > DateTimeOffset.UtcNow)
            {
                return cachedAccessToken.TokenResponse;
            }

            // A new HTTP client is created for each uncached request and disposed when the request
            // ends.
            var httpClient = HttpClientProxyFactory.Create();

            using (httpClient)
            {
                TokenResponse tokenResponse = await httpClient.RequestClientCredentialsTokenAsync(
                        uri,
                        clientId,
                        secret,
                        scope,
                        cancellationToken)
                    .ConfigureAwait(false);

                if (tokenResponse.IsError || tokenResponse.ErrorType == ResponseErrorType.Http)
                {
                    throw new TokenProviderException(tokenResponse);
                }

                cachedAccessToken = new CachedAccessToken(tokenResponse);
                // Concurrent misses for the same key may each fetch a token. The update delegate
                // stores the newest response, and the returned value is the entry just stored.
                CachedAccessToken result = TokenResponseCache.AddOrUpdate(tokenCacheKey, cachedAccessToken, (key, token) => cachedAccessToken);

                return result.TokenResponse;
            }
        }

        protected TokenProvider(string authBaseUri)
        {
            _authBaseUri = authBaseUri;
        }

        public async Task<string> GetAccessTokenAsync(string client, string scope, CancellationToken token)
        {
            TokenResponse response = await GetTokenResponseAsync(client, scope, token);

            return response.IsError || response.ErrorType == ResponseErrorType.Http
                ? throw new TokenProviderException(response)
                : response.AccessToken;
        }

        public Task<string> GetAccessTokenAsync(string client, string scope)
        {
            return GetAccessTokenAsync(client, scope, CancellationToken.None);
        }

        private sealed class CachedAccessToken
        {
            public TokenResponse TokenResponse { get; }

            public DateTimeOffset ExpireTime { get; }

            public CachedAccessToken(TokenResponse tokenResponse)
            {
                TokenResponse = tokenResponse;
                // Example: an ExpiresIn of 3600 keeps the entry usable for 50 minutes. An
                // ExpiresIn of 600 or less is already expired when stored, so every call requests
                // again.
                ExpireTime = DateTimeOffset.UtcNow.AddSeconds(tokenResponse.ExpiresIn).AddMinutes(-10);
            }
        }
    }
}
