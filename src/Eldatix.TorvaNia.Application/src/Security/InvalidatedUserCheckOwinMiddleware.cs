/*
 * OWIN middleware that answers 401 to any request whose token was issued before its user was
 * invalidated. The first instance starts a background loop that polls the remote
 * /Account/Invalidated endpoint every minute. It merges the returned names and invalidation times
 * into a static cache shared by all instances. Invoke compares a request's "name" and "iat" claims
 * against that cache. Later instances reuse the running loop and do not use their own base URI.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Owin;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Infrastructure.Application;
using Eldatix.TorvaNia.Security.Proxy;
using HttpClientProvider = Eldatix.TorvaNia.Security.Proxy.HttpClientProxyFactory;

namespace Eldatix.TorvaNia.Application.Security
{
    public sealed class InvalidatedUserCheckOwinMiddleware : OwinMiddleware
    {
        private static readonly TimeSpan CacheReloadDelay = TimeSpan.FromMinutes(1);
        /// <summary>
        /// Maps user name to the last invalidation time received; entries are only added or
        /// updated, never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<string, DateTimeOffset> InvalidatedUsersCache = new ConcurrentDictionary<string, DateTimeOffset>();
        /// <summary>
        /// One HttpClient, created lazily and thread-safely, serves every poll.
        /// </summary>
        private static readonly Lazy<HttpClient> HttpClientLazy = new Lazy<HttpClient>(HttpClientProvider.Create, true);

        private static Uri _cacheReloadUri;
        /// <summary>
        /// Lower bound sent as the from parameter; it starts one month back and advances after each
        /// successful reload.
        /// </summary>
        private static DateTimeOffset _checkBreakPoint;
        private static bool _initialized = false;

        /// <summary>
        /// The task from InitializeAsync is not awaited, so construction returns at once while
        /// polling runs on the thread pool.
        /// </summary>
        public InvalidatedUserCheckOwinMiddleware(OwinMiddleware next, string remoteResourceBaseUri) : base(next) => InitializeAsync(remoteResourceBaseUri, CancellationToken.None);
        
        private static HttpClient HttpClient => HttpClientLazy.Value;

        public override Task Invoke(IOwinContext context)
        {
            var numberValue = context?.Authentication?.User?.FindFirst(x => x.Type == "iat")?.Value;
            var nameValue = context?.Authentication?.User?.FindFirst(x => x.Type == "name")?.Value;
            // A token issued before the user's invalidation is refused: iat 1,700,000,000 with an
            // invalidation one second later gives 401. Requests with no name or no numeric iat
            // pass through.
            if (nameValue != null && long.TryParse(numberValue, out var iat)
                                  && InvalidatedUsersCache.ContainsKey(nameValue) 
                                  && InvalidatedUsersCache[nameValue] > DateTimeOffset.FromUnixTimeSeconds(iat))
            {
                TorvaNiaEventSource.Log.RequestFromInvalidatedUser(context?.Request?.Uri?.ToString(), nameValue);
                context.Response.StatusCode = 401;
                return Task.CompletedTask;
            }

            return Next?.Invoke(context);
        }

        private static Task InitializeAsync(string baseUri, CancellationToken cancellationToken)
        {
            lock (InvalidatedUsersCache)
            {
                // The lock lets only the first caller start the loop; later calls get a completed
                // task.
                if (_initialized) return Task.CompletedTask;
                _initialized = true;
            }

            _cacheReloadUri = new Uri(baseUri + "/Account/Invalidated");
            _checkBreakPoint = DateTimeOffset.UtcNow.AddMonths(-1);

            // With CancellationToken.None the loop runs for the life of the process, reloading
            // once a minute.
            return Task.Run(async () =>
            {
                while (cancellationToken.IsCancellationRequested == false)
                {
                    await ReloadInvalidatedUsersCacheAsync(cancellationToken);
                    await Task.Delay(CacheReloadDelay, cancellationToken);
                }
            }, cancellationToken);
        }

        private static async Task ReloadInvalidatedUsersCacheAsync(CancellationToken cancellationToken)
        {
            TorvaNiaEventSource.Log.ReloadingInvalidatedUsersCache();
            try
            {
                // The round-trip "O" format keeps the offset and fractional seconds and is
                // URL-encoded for the query.
                var urlBuilder = new UriBuilder(_cacheReloadUri)
                {
                    Query = "from=" + System.Web.HttpUtility.UrlEncode(_checkBreakPoint.ToString("O"))
                };
                var cacheReloadUri = urlBuilder.ToString();
                // The new break point is taken before the request is sent and kept only once the
                // reload succeeds, so the next poll asks only for invalidations from this moment on.
                var nextBreakPoint = DateTimeOffset.UtcNow;

                var response = await HttpClient.GetAsync(cacheReloadUri, cancellationToken);

                // A non-success status throws, so the cache and the break point stay unchanged and
                // only the failure is logged.
                response.EnsureSuccessStatusCode();

                // Template for deserializing a JSON array of objects with Name and
                // InvalidatedTime.
                var invalidated = new { Name = string.Empty, InvalidatedTime = DateTimeOffset.MaxValue };
                var invalidatedUsers = JsonConvert.DeserializeAnonymousType(await response.Content.ReadAsStringAsync(), new[] { invalidated });

                foreach (var invalid in invalidatedUsers)
                {
                    // A later report for the same name replaces its stored time.
                    InvalidatedUsersCache.AddOrUpdate(invalid.Name, invalid.InvalidatedTime, (key, time) => invalid.InvalidatedTime);
                }

                _checkBreakPoint = nextBreakPoint;
            }
            catch (Exception exception)
            {
                // Exceptions are logged and swallowed, so the polling loop keeps going.
                TorvaNiaEventSource.Log.ReloadingInvalidatedUsersCacheFailed(exception.ToString());
            }
        }
    }
}
