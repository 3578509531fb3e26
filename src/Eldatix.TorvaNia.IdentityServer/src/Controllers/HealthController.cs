/*
 * An anonymous health endpoint: Check logs each call and answers 200 with the application version
 * as JSON.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.IdentityServer.Controllers;

[AllowAnonymous]
public class HealthController : Controller
{
    private readonly ILogger<HealthController> _logger;

    public HealthController(ILogger<HealthController> logger)
    {
        _logger = logger;
    }

    [HttpGet]
    public IActionResult Check([FromQuery] bool strongCheck = false)
    {
        _logger.LogInformation("Health check method '{0}' called with parameter strongCheck = {1}.", GetType().Name + ".Check", strongCheck);

        return Ok(new { version = ApplicationConfiguration.GetApplicationVersion() });
    }
}
