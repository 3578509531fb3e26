/*
 * An anonymous endpoint that receives a batch of browser log entries for a customer and writes
 * them to the server log. The request must arrive through a configured identity host and carry a
 * browser-like User-Agent, and failed checks are logged as warnings. Entries are sorted by date.
 * Each run of non-error entries becomes one information record, and each Error, Critical or
 * LogAlways entry is written on its own as an error. The response is always 204, whatever happens.
 */
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.Tracing;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;

namespace Eldatix.TorvaNia.IdentityServer.Controllers.Logs;

[AllowAnonymous]
[Route("[controller]")]
public class LogsController : Controller
{
    protected readonly IIdentityServerModuleSettings _settings;
    protected readonly IIdentityDatabaseService _databaseService;
    private readonly ILogger _logger;

    public LogsController(
        IIdentityServerModuleSettings settings,
        IIdentityDatabaseService databaseService,
        ILogger<LogsController> logger)
    {
        _settings = settings;
        _databaseService = databaseService;
        _logger = logger;
    }

    [HttpPost]
    [Route("{customerShortName}")]
    public IActionResult Post([FromRoute] string customerShortName, [FromBody] ClientLogModel[] clientLogs)
    {
        try
        {
            if (!ModelState.IsValid)
            {
                return ValidationProblem();
            }

            EnsureHostHeaderValid(Request);
            EnsureUserAgentValid(Request);

            // A missing profile is tolerated, and the customer id is then logged as "-".
            var profile = _databaseService.GetCustomerProfile(customerShortName);

            // Sorting first keeps the batched output in time order.
            clientLogs = clientLogs.OrderBy(x => x.Date).ToArray();

            int i = 0;
            while (i < clientLogs.Length)
            {
                // EventLevel orders Warning, Informational and Verbose above Error, so this
                // collects the run of lower-severity entries starting at i. For example, sorted
                // levels Info, Warning, Error, Info give one batch of two, then the Error alone,
                // then a batch of one.
                var messagesToLog = clientLogs.Skip(i).TakeWhile(x => x.Level > EventLevel.Error).ToArray();
                if (messagesToLog.Length > 0)
                {
                    _logger.LogInformation("Client logs for customer {customerId}/{customerShortName}:{infos}",
                        profile?.Id.ToString() ?? "-", customerShortName,
                        Environment.NewLine + string.Join(Environment.NewLine, messagesToLog.Select(x => x.ToString())));

                    i += messagesToLog.Length;
                }
                else if (i++ < clientLogs.Length)
                {
                    // The entry at i - 1 is the one just stepped over by the increment, and it is
                    // written alone as an error.
                    _logger.LogError("Client error for customer {customerId}/{customerShortName}: {clientLog}",
                        profile?.Id.ToString() ?? "-", customerShortName, clientLogs[i - 1]);
                    continue;
                }
            }
        }
        catch (ValidationException vex)
        {
            _logger.LogWarning("Client logs request validation error: {message}", vex.Message);
        }
        catch (Exception ex)
        {
            // Any other failure, including input that throws during processing, is logged as
            // critical and still answered with 204.
            _logger.LogCritical(ex, "Adding client logs failed.");
        }

        return StatusCode(204);
    }

    /// <summary>
    /// Rebuilds the request's scheme, host and port, and requires the host to match IdentityBaseUri
    /// or an alternative base URI. Only hosts are compared, ignoring case, so ports may differ.
    /// </summary>
    private void EnsureHostHeaderValid(HttpRequest request)
    {
        var requestHost = new UriBuilder(request.Scheme, request.Host.Host);
        if (request.Host.Port.HasValue)
        {
            requestHost.Port = request.Host.Port.Value;
        }

        if (!CompareUriHosts(new UriBuilder(_settings.IdentityBaseUri), requestHost)
            && !_settings.IdentityAlternativeBaseUris.Select(x => new UriBuilder(x)).Any(x => CompareUriHosts(x, requestHost)))
        {
            throw new ValidationException($"Invalid Host header value: {requestHost}");
        }
    }

    private static bool CompareUriHosts(UriBuilder first, UriBuilder second) =>
        Uri.Compare(first?.Uri, second?.Uri, UriComponents.Host, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0;

    private void EnsureUserAgentValid(HttpRequest request)
    {
        // A missing User-Agent header raises ValidationException, which Post logs as a warning.
        string userAgent = request.Headers["User-Agent"].FirstOrDefault() ?? throw new ValidationException("Unknown user agent");

        // A substring match on any of the listed browser names is enough, and a User-Agent
        // containing none of them is rejected.
        if (!IsEdge(userAgent) && !IsOpera(userAgent) &&
            !userAgent.Contains("Chrome", StringComparison.OrdinalIgnoreCase) &&
            !IsInternetExplorer(userAgent) &&
            !userAgent.Contains("Safari", StringComparison.OrdinalIgnoreCase) &&
            !userAgent.Contains("Firefox", StringComparison.OrdinalIgnoreCase))
        {
            throw new ValidationException("Invalid user agent. Have to be browser user agent but is: '" + userAgent + "'");
        }
    }

    /// <summary>
    /// &amp;&amp; binds before ||, so this matches "Edge" anywhere, or "win64" together with "edg".
    /// </summary>
    private static bool IsEdge(string ua) => ua.Contains("Edge", StringComparison.OrdinalIgnoreCase) || ua.Contains("win64", StringComparison.OrdinalIgnoreCase) && ua.Contains("edg", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// In the same way, this matches "Trident" anywhere, or "msie" without "Opera".
    /// </summary>
    private static bool IsInternetExplorer(string ua) => ua.Contains("Trident", StringComparison.OrdinalIgnoreCase) || ua.Contains("msie", StringComparison.OrdinalIgnoreCase) && !ua.Contains("Opera", StringComparison.OrdinalIgnoreCase);

    private static bool IsOpera(string ua) => ua.Contains("Opera", StringComparison.OrdinalIgnoreCase) || ua.Contains("opr", StringComparison.OrdinalIgnoreCase);
}
