/*
 * Implements IApplicationApiService for the Management Portal as a set of no-op answers. Every
 * method returns a completed task or a fixed result without reading its customer, user, data or
 * cancellation arguments, and all but the SAML lookup log a debug message first. Writes such as
 * login events, locking emails, password changes, patches and legal-document acceptance change
 * nothing. Lookups return null or disabled defaults, and service access is reported as not
 * disabled.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Models;

namespace Eldatix.TorvaNia.IdentityServer.Services.Management;

/// <inheritdoc />
internal sealed class ManagementApplicationApiService(
        ILogger<ManagementApplicationApiService> logger) : IApplicationApiService
{
    /// <summary>
    /// Used only for debug messages, and the class holds no other state.
    /// </summary>
    private readonly ILogger<ManagementApplicationApiService> _logger = logger;

    ///<inheritdoc/>
    public Task CreateLoginEventAsync(
        IIdentityCustomer customer,
        string userName,
        string userFullName,
        AuthenticateResult authenticateResult,
        CancellationToken cancellationToken = default)
    {
        _logger.LogDebug("Creation of the login event is not supported on Management Portal");
        // No login event is stored, and callers get an already completed task.
        return Task.CompletedTask;
    }

    ///<inheritdoc/>
    public Task<IRetryPolicySettings?> GetRetryPolicySettingsAsync(
        IIdentityCustomer customer,
        CancellationToken cancellationToken = default)
    {
        _logger.LogDebug("No retry policy settings available on Management Portal");
        // A null result means no retry policy, which the nullable return type allows, so callers
        // must handle null here.
        return Task.FromResult<IRetryPolicySettings?>(null);
    }

    ///<inheritdoc/>
    public Task<IServiceAccess> GetServiceAccessUntilAsync(
        IIdentityCustomer customer,
        CancellationToken cancellationToken)
    {
        _logger.LogDebug("No ServiceAccessUntil settings is applied on the Management Portal");
        // A new ServiceAccess with IsDisabled set to false is built on each call, so access is
        // never blocked by this service.
        IServiceAccess serviceAccess = new ServiceAccess()
        {
            IsDisabled = false
        };
        return Task.FromResult(serviceAccess);
    }

    ///<inheritdoc/>
    public Task<IIdentitySettings?> GetSettingsAsync(
        IIdentityCustomer customer,
        CancellationToken cancellationToken = default)
    {
        _logger.LogDebug("There are no settings available for Management Portal");
        // Null again signals that there are no identity settings for the portal.
        return Task.FromResult<IIdentitySettings?>(null);
    }

    ///<inheritdoc/>
    public Task SendUserLockedEmailAsync(
        IIdentityCustomer customer,
        IIdentityUser user,
        CancellationToken cancellationToken = default)
    {
        _logger.LogDebug("Locking of the users is not supported on the Management Portal");
        // No email is sent, and the user is left as it was.
        return Task.CompletedTask;
    }

    ///<inheritdoc/>
    public Task ResetUserPasswordAsync(
        IIdentityCustomer customer,
        string userName,
        string email,
        CancellationToken cancellationToken = default)
    {
        _logger.LogDebug("Reseting user's password is not supported on the Management Portal");
        return Task.CompletedTask;
    }

    ///<inheritdoc/>
    public Task ChangeUserPasswordAsync(
        IIdentityCustomer customer,
        IIdentityUser user,
        string password,
        CancellationToken cancellationToken = default)
    {
        _logger.LogDebug("Changing user's password is not supported on the Management Portal");
        return Task.CompletedTask;
    }

    ///<inheritdoc/>
    public Task<SamlSettings> GetSamlSettingsAsync(
        IIdentityCustomer customer,
        CancellationToken cancellationToken)
    {
        // Returns SamlSettings.Disabled and, unlike the other methods, writes no log entry.
        return Task.FromResult(SamlSettings.Disabled);
    }

    ///<inheritdoc/>
    public Task<bool> PatchUserAsync(
        IIdentityCustomer customer,
        IIdentityUser user,
        IDictionary<string, object> patchData,
        CancellationToken cancellationToken)
    {
        _logger.LogDebug("Patching user is not supported on the Management Portal");
        // Returns true, so callers see success even though the user is left unchanged.
        return Task.FromResult(true);
    }

    ///<inheritdoc/>
    public Task AcceptLegalDocumentsAsync(
        IIdentityCustomer customer,
        string userName,
        string[] documentNames,
        CancellationToken cancellationToken = default)
    {
        _logger.LogDebug("Accepting legal documents is not supported on the Management Portal");
        // The given documentNames are not recorded anywhere.
        return Task.CompletedTask;
    }
}
