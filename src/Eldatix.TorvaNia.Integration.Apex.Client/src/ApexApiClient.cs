/*
 * Base class for the Apex API clients. Each instance takes an HttpClient from a static pool keyed
 * by client id and secret, and subclasses send their calls through ProcessApiRequestAsync, which
 * deserializes a successful JSON response into T. A call gets at most three attempts. An
 * IOException wrapped in HttpRequestException fetches a new token and retries at once. Any other
 * exception waits a random, growing delay before retrying. A non-success response first maps known
 * error codes to typed exceptions, then fetches a new token and retries. GetTokenAsync writes the
 * bearer header onto the pooled client, so every instance sharing that credential pair sends the
 * new token.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Integration.Apex.Client.Exceptions;

namespace Eldatix.TorvaNia.Integration.Apex.Client {
    internal abstract class ApexApiClient {
        /// <summary>
        /// Matching ignores case, and ThrowIfKnownException switches on the upper-cased code, so
        /// "ast-00004" reaches the same case as "AST-00004".
        /// </summary>
        private static readonly HashSet<string> HandledErrorCodes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "AST-00004", "AST-00441", "AST-00603", "AST-00601", "AST-00460", "AST-00509", "AST-00506", "AST-00563" };
        /// <summary>
        /// One static generator supplies the retry jitter for every client instance.
        /// </summary>
        private static readonly Random WaitTimeGenerator = new Random();
        /// <summary>
        /// Static, so all subclasses and instances share one HttpClient per client id and secret
        /// pair.
        /// </summary>
        private static readonly ApexHttpClientPool HttpClientPool = new ApexHttpClientPool();

        protected enum Language {
            ENGLISH,
            FRENCH,
            GERMAN,
            POLISH,
            SPANISH
        }

        private readonly string _clientId;
        private readonly string _clientSecret;

        protected HttpClient ApiHttpClient { get; }

        /// <summary>
        /// Set only by GetTokenAsync, so it stays null until a retry path fetches a token. The
        /// constructor fetches none, so a first request carries only whatever Authorization header
        /// the pooled client already holds.
        /// </summary>
        protected string Token { get; private set; }

        protected ApexApiClient(string clientId, string clientSecret) {
            _clientId = clientId;
            _clientSecret = clientSecret;
            ApiHttpClient = HttpClientPool.Get(_clientId, _clientSecret);
        }

        protected static StringContent ModelToStringContent(object model) => new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");

        /// <summary>
        /// tryNumber counts attempts from 1, and retries recurse with it incremented. At 3, every
        /// failure path rethrows or throws instead of recursing. The model argument only fixes T
        /// and is passed along unchanged on each retry.
        /// </summary>
        protected async Task<T> ProcessApiRequestAsync<T>(Func<Task<HttpResponseMessage>> apiRequest, T model, int tryNumber = 1) {
            HttpResponseMessage response = null;

            // This path retries without any delay, and an exception thrown by GetTokenAsync here
            // propagates out of the call.
            try { response = await apiRequest.Invoke(); } catch (HttpRequestException e) when (e.InnerException is IOException) {
                ApexClientEventSource.Log.InvalidTokenDetectedFromIOException(); if (tryNumber < 3) { await GetTokenAsync(); return await ProcessApiRequestAsync(apiRequest, model, ++tryNumber); } throw;
            } catch (Exception e) {
                if (tryNumber < 3) {
                    // The delay grows with the attempt number: Next(500, 2000) yields 500 to 1999,
                    // so attempt 1 waits 500 to 1999 ms and attempt 2 waits 1000 to 3998 ms.
                    var waitTime = WaitTimeGenerator.Next(500, 2000) * tryNumber;
                    ApexClientEventSource.Log.CallingApexApiFailedRetryingIn(waitTime.ToString(), e.ToString());
                    await Task.Delay(waitTime);
                    return await ProcessApiRequestAsync(apiRequest, model, ++tryNumber);
                }
                throw;
            }

            if (!response.IsSuccessStatusCode) {
                var errorPayload = await response.Content.ReadAsStringAsync(); ApexClientEventSource.Log.ReceivingPayload(errorPayload);
                if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden) {
                    ApexClientEventSource.Log.InvalidTokenDetected();
                } else {
                    // A recognised error code throws a typed exception here, skipping both the
                    // token refresh and any retry.
                    ThrowIfKnownException(errorPayload);
                }
                // The token is refreshed for any non-success status, not only 401 or 403, and also
                // on the third attempt just before ApexApiException is thrown.
                await GetTokenAsync();
                if (tryNumber < 3) { return await ProcessApiRequestAsync(apiRequest, model, ++tryNumber); }
                throw new ApexApiException(errorPayload);
            }

            var responsePayload = await response.Content.ReadAsStringAsync(); ApexClientEventSource.Log.ReceivingPayload(responsePayload);
            return JsonConvert.DeserializeObject<T>(responsePayload);
        }

        /// <summary>
        /// Reads the payload as an object with code and message. If the JSON cannot be parsed, or
        /// the code is empty or not listed, it returns normally and the caller carries on with its
        /// retry logic.
        /// </summary>
        private static void ThrowIfKnownException(string errorPayload) {
            var err = new { code = string.Empty, message = string.Empty };
            try { err = JsonConvert.DeserializeAnonymousType(errorPayload, err); } catch { return; }
            if (!string.IsNullOrEmpty(err.code) && HandledErrorCodes.Contains(err.code)) {
                switch (err.code.ToUpperInvariant()) {
                    case "AST-00603": throw new ProductGroupAlreadyExistException(err.message);
                    case "AST-00601": throw new ProductAlreadyExistException(err.message);
                    case "AST-00460": throw new RuleAlreadyAssignedException(err.message);
                    case "AST-00004": throw new ResourceNotFoundException(err.message);
                    case "AST-00441": throw new AllocationInstanceAlreadyExistsException(err.message);
                    case "AST-00509": throw new DefaultProductAccessAlreadyExistsException(err.message);
                    case "AST-00506": throw new ProductAccessAlreadyExistsException(err.message);
                    case "AST-00563": throw new PositionGroupControlAlreadyExists(err.message);
                }
            }
        }

        /// <summary>
        /// Posts client_id and client_secret as a form body to the token endpoint. On failure it
        /// throws ApexApiException carrying the "error" field, or the response text if
        /// deserialization gives null.
        /// </summary>
        private async Task<string> GetTokenAsync() {
            const string method = "token?grant_type=client_credentials";
            ApexClientEventSource.Log.CallingApiMethod("GET: " + method, null, null);
            var response = await ApiHttpClient.PostAsync(method, new FormUrlEncodedContent(new Dictionary<string, string> { { "client_id", _clientId }, { "client_secret", _clientSecret } }));

            if (!response.IsSuccessStatusCode) {
                var earlyError = JsonConvert.DeserializeAnonymousType(await response.Content.ReadAsStringAsync(), new { error = string.Empty });
                throw new ApexApiException(earlyError == null ? response.ToString() : earlyError.error);
            }

            var responsePayload = await response.Content.ReadAsStringAsync();
            var tokenResponse = JsonConvert.DeserializeAnonymousType(responsePayload, new { access_token = string.Empty });
            ApexClientEventSource.Log.GettingResponse(method, (string)null);
            // The header is set on the shared pooled client, so it applies to later requests from
            // every instance using the same credentials.
            ApiHttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenResponse.access_token);
            return Token = tokenResponse.access_token;
        }
    }
}
