/*
 * Whether a service is disabled, plus an optional end date.
 */
using System;

namespace Eldatix.TorvaNia.IdentityServer.Contracts
{
    public interface IServiceAccess
    {
        bool IsDisabled { get; }
        DateTimeOffset? AllowedUntil { get; }
    }
}
