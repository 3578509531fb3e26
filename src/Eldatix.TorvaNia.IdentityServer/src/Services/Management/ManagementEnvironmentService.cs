/*
 * Supplies the Management Portal's culture: each request ignores the short name and user name and
 * receives Constants.DefaultCultureInfo.
 */
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;

namespace Eldatix.TorvaNia.IdentityServer.Services.Management;

/// <inheritdoc/>
internal sealed class ManagementEnvironmentService(
        ILogger<ManagementEnvironmentService> logger) : IEnvironmentService
{
    private readonly ILogger<ManagementEnvironmentService> _logger = logger;

    /// <inheritdoc/>
    public Task<CultureInfo?> GetCultureInfoAsync(
        string? shortName,
        string? userName = null,
        CancellationToken cancellationToken = default)
    {
        _logger.LogDebug("On management portal default language is always used");
        // The result is never null here despite the nullable return type, and the cancellation
        // token is not observed.
        return Task.FromResult<CultureInfo?>(Constants.DefaultCultureInfo);
    }
}
