/*
 * Throttles form submissions per client address and URL with a sliding window from the
 * rate-limiting service. Before the action runs, the filter asks the service whether this caller
 * may proceed. If not, it answers 429 with a Retry-After header and the action never runs. After
 * the action, a failed response other than 429 resets the window, so a failed submission can be
 * retried at once while a successful one stays limited. The client address is the last
 * X-Forwarded-For entry, or the OWIN remote address when that header is absent.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Services.RateLimiting;
using Eldatix.TorvaNia.Infrastructure;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Eldatix.TorvaNia.Application.Filters
{
    public class FormRateLimitAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Sent as the Message of the 429 body so clients can recognise the throttled case.
        /// </summary>
        private const string RateLimitKey = "RateLimitExceeded";

        public override async Task OnActionExecutingAsync(HttpActionContext actionContext, CancellationToken cancellationToken)
        {
            // The full URI, query string included, is part of the key, so each distinct query
            // string gets its own window.
            var url = actionContext.Request.RequestUri.ToString();
            var clientIpAddress = GetClientIpAddress(actionContext.Request);

            InfrastructureEventSource.Log.Info($"Checking rate limit for URL: {url}, Client IP: {clientIpAddress}");

            // The service is resolved from the request's dependency scope on every call, since the
            // attribute holds no instance state.
            var rateLimitingService = (IRateLimitingService)actionContext.Request.GetDependencyScope().GetService(typeof(IRateLimitingService));
            var result = await rateLimitingService.CheckSlidingWindowAsync(
                clientIpAddress ?? nameof(FormRateLimitAttribute),
                url,
                ScalabilitySettings.Instance.FormRateLimitInSeconds,
                cancellationToken).ConfigureAwait(false);
            // Assigning actionContext.Response in this branch ends the pipeline, so the action
            // does not run.
            if (!result.IsAllowed)
            {
                InfrastructureEventSource.Log.Info($"Rate limit exceeded for URL: {url}, Client IP: {clientIpAddress}. Retry after {result.RetryAfterSeconds} seconds.");

                // Rate limit exceeded, return a response with a retry-after header
                actionContext.Response = actionContext.Request.CreateResponse((HttpStatusCode)429, new { Message = RateLimitKey });
                // Retry-After carries the service's RetryAfterSeconds value as text.
                actionContext.Response.Headers.Add("Retry-After", result.RetryAfterSeconds.ToString());
            }
            else
            {
                // Only allowed requests reach the base call and go on to the action.
                await base.OnActionExecutingAsync(actionContext, cancellationToken);
            }
        }

        public override Task OnActionExecutedAsync(HttpActionExecutedContext actionExecutedContext, CancellationToken cancellationToken)
        {
            // Comparing with false makes a null Response, as when the action threw, skip the
            // reset.
            if (actionExecutedContext.Response?.IsSuccessStatusCode == false) // We want to limit retries for failures only.
            {
                // A throttled 429 must not reset the window it was refused by.
                if (actionExecutedContext.Response.StatusCode != (HttpStatusCode)429)
                {
                    var requestUri = actionExecutedContext.Request.RequestUri.ToString();
                    var clientIpAddress = GetClientIpAddress(actionExecutedContext.Request);

                    InfrastructureEventSource.Log.Info($"Resetting rate limit for URL: {requestUri}, Client IP: {clientIpAddress}");

                    var rateLimitingService = (IRateLimitingService)actionExecutedContext.Request.GetDependencyScope().GetService(typeof(IRateLimitingService));
                    // The reset is started but not awaited, so the response proceeds without
                    // waiting for it to finish.
                    rateLimitingService.ResetSlidingWindowAsync(clientIpAddress ?? nameof(FormRateLimitAttribute), requestUri, cancellationToken).ConfigureAwait(false);
                }
            }

            return base.OnActionExecutedAsync(actionExecutedContext, cancellationToken);
        }

        private static string GetClientIpAddress(HttpRequestMessage request)
        {
            string ip = null;

            // When the header is present but empty, ip stays null and the OWIN address is not
            // consulted.
            if (request.Headers.Contains("X-Forwarded-For"))
            {
                var forwardedFor = request.Headers.GetValues("X-Forwarded-For").FirstOrDefault();
                if (!string.IsNullOrEmpty(forwardedFor))
                {
                    // The last comma-separated entry is taken; e.g. "client, proxy1" yields
                    // "proxy1".
                    ip = forwardedFor.Split(',').Last().Trim();
                }
            }
            else if (request.Properties.TryGetValue("MS_OwinContext", out var value))
            {
                if (value is Microsoft.Owin.IOwinContext owinContext)
                {
                    ip = owinContext.Request.RemoteIpAddress;
                }
            }

            // The raw value, possibly null, is normalised by the parser before use as part of the
            // key.
            return ClientIpAddressParser.Parse(ip);
        }
    }
}
