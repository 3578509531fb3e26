/*
 * Read-only view of a customer's API key, with optional key and expiry.
 */
using System;

namespace Eldatix.TorvaNia.IdentityServer.Contracts
{
    public interface IIdentityApiKey
    {
        string? Id { get; }
        int CustomerId { get; }
        string? Key { get; }
        DateTimeOffset? ExpirationDate { get; }
    }
}
