/*
 * Blocks until an HTTP endpoint answers a GET with status 200, polling at a fixed interval.
 * WaitAsync loops over IsUriAvailableAsync, which turns every failure into false. Between failed
 * attempts it waits for the given delay. Only cancellation ends the wait without success.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;

namespace Eldatix.TorvaNia.IdentityServer.Services
{
    internal sealed class UriChecker : IUriChecker
    {
        public static readonly TimeSpan HttpClientTimeout = TimeSpan.FromSeconds(30);
        private readonly HttpClient _httpClient;
        private readonly ILogger<UriChecker> _logger;

        public UriChecker(HttpClient httpClient, ILogger<UriChecker> logger)
        {
            _httpClient = httpClient;
            _logger = logger;
        }

        public async Task WaitAsync(string uri, TimeSpan delay, CancellationToken cancellationToken)
        {
            _logger.LogInformation("Waiting for url '{Url}' to be available", uri);

            var isUriAvailable = false;

            while (!isUriAvailable)
            {
                // Cancellation is checked before each attempt. The delay also observes the token,
                // so cancelling during a wait throws OperationCanceledException.
                cancellationToken.ThrowIfCancellationRequested();

                isUriAvailable = await IsUriAvailableAsync(uri, cancellationToken);

                if (!isUriAvailable)
                {
                    _logger.LogDebug("Url '{Url}' is not available, next try in '{WaitTime}'", uri, delay);

                    await Task.Delay(delay, cancellationToken);
                }
            }

            _logger.LogInformation("Url '{Url}' is now available", uri);
        }

        private async Task<bool> IsUriAvailableAsync(string uri, CancellationToken cancellationToken)
        {
            try
            {
                var response = await _httpClient.GetAsync(uri, cancellationToken);
                // Non-success codes throw here and are caught below. A 2xx other than 200, such as
                // 204, passes this line but still counts as unavailable.
                response.EnsureSuccessStatusCode();
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                // Every failure, including a cancelled request, becomes false. The loop then
                // throws at the next cancellation check or delay.
                _logger.LogWarning(e, "Waiting for url '{Url}' to be available failed", uri);
                return false;
            }
        }
    }
}
