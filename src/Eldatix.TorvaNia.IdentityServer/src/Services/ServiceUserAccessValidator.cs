/*
 * Turns an optional service-access end time into an IServiceAccess. A time already past gives
 * disabled access with no end date, a future time gives enabled access ending then, and null gives
 * enabled access without a limit.
 */
#nullable enable

using System;
using Eldatix.TorvaNia.IdentityServer.Contracts;

namespace Eldatix.TorvaNia.IdentityServer.Services;

internal sealed class ServiceUserAccessValidator
{
    public static IServiceAccess Create(DateTimeOffset? serviceAccessUntil) =>
        new Eldatix.TorvaNia.IdentityServer.Models.ServiceAccess
        {
            IsDisabled = serviceAccessUntil.HasValue && serviceAccessUntil.Value < DateTimeOffset.UtcNow,
            AllowedUntil = serviceAccessUntil.HasValue && serviceAccessUntil.Value < DateTimeOffset.UtcNow ? null : serviceAccessUntil
        };
}
