namespace Eldatix.TorvaNia.Application
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using Eldatix.TorvaNia.Infrastructure.Application;
    using Eldatix.TorvaNia.Security.Proxy;

    /// <summary> An Uri checker.</summary>
    public class UriChecker
    {
        private readonly string _uri;
        /// <summary>
        /// Seconds. Used both as the pause between probes and as the HTTP timeout of each probe.
        /// </summary>
        private readonly int _timeToWait;
        private readonly string _bearerToken;
        /// <summary>
        /// Once true it stays true, so later WaitAsync calls return at once.
        /// </summary>
        private bool _isUriAvailable;

        /// <summary> Initializes a new instance of the <see cref="UriChecker"/> class.</summary>
        /// <param name="uri"> URI of the resource.</param>
        /// <param name="timeToWaitSeconds"> The time to wait seconds.</param>
        /// <param name="bearerToken"> (Optional) The bearer token.</param>
        public UriChecker(string uri, int timeToWaitSeconds = 2, string bearerToken = null)
        {
            this._uri = uri;
            this._isUriAvailable = false;
            this._timeToWait = timeToWaitSeconds;
            this._bearerToken = bearerToken;
        }

        /// <summary> Event queue for all listeners interested in UriNotAvailable events.</summary>
        public event EventHandler UriNotAvailable;

        /// <summary> Wait for asynchronous.</summary>
        /// <param name="token"> The token.</param>
        /// <returns> A Task.</returns>
        public async Task WaitAsync(CancellationToken token)
        {
            // Loops with no limit until a probe succeeds. Only cancellation ends it early.
            while (!this._isUriAvailable)
            {
                this._isUriAvailable = await this.IsUriAvailableAsync(token);
                if (!this._isUriAvailable)
                {
                    // Raised once per failed probe, before the pause.
                    this.UriNotAvailable?.Invoke(this, EventArgs.Empty);
                    // A cancelled token makes the probe return false and this delay throw
                    // TaskCanceledException, which leaves the loop.
                    await Task.Delay(TimeSpan.FromSeconds(this._timeToWait), token);
                }
            }
        }

        /// <summary> Is the Uri available.</summary>
        /// <param name="token"> The token.</param>
        /// <returns> True if it succeeds, false if it fails.</returns>
        public async Task<bool> IsUriAvailableAsync(CancellationToken token)
        {
            try
            {
                using (var httpClient = HttpClientProxyFactory.Create())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(this._timeToWait);

                    using (var request = new HttpRequestMessage(HttpMethod.Get, this._uri))
                    {
                        if (!string.IsNullOrEmpty(this._bearerToken))
                        {
                            request.Headers.Authorization = new AuthenticationHeaderValue(
                                "Bearer",
                                this._bearerToken);
                        }

                        // Sets the factory's IgnoreRetryPolicyPropertyName property on the
                        // request. Repetition and pacing come from WaitAsync.
                        request.Properties.Add(
                            HttpClientProxyFactory.IgnoreRetryPolicyPropertyName,
                            true);

                        var response = await httpClient.SendAsync(request, token).ConfigureAwait(false);

                        // Any non-success status counts as unavailable.
                        return response.IsSuccessStatusCode;
                    }
                }
            }
            catch (Exception)
            {
                // Timeouts, connection errors and cancellation all count as unavailable rather
                // than propagating.
                return false;
            }
        }

        /// <summary>
        /// Waits for identity server asynchronous.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="timeToWait">The time to wait.</param>
        /// <param name="token">The token.</param>
        /// <returns>A Task.</returns>
        public static async Task WaitForIdentityServerAsync(string url, int timeToWait, CancellationToken token)
        {
            TorvaNiaEventSource.Log.WaitingForAvailableIdentityServer(url);
            // Probes the OpenID Connect discovery document under url, so url should not end with a
            // slash. timeToWait is in seconds.
            var identityServerChecker = new UriChecker($"{url}/.well-known/openid-configuration", timeToWait);
            identityServerChecker.UriNotAvailable += (sender, e) =>
            {
                TorvaNiaEventSource.Log.IdentityServerIsNotAvailable(url, timeToWait);
            };
            await identityServerChecker.WaitAsync(token);
            TorvaNiaEventSource.Log.IdentityServerIsAvailable(url);
        }
    }
}
