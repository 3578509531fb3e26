/*
 * Read-only user record owned by a customer. It holds identity and name fields, role, type,
 * language, the policy and reset flags, and lifecycle data such as validity, deletion and last
 * change. GetUsers returns these as an IQueryable, so filters compose before the query runs.
 */
namespace Eldatix.TorvaNia.IdentityServer.Contracts
{
    using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
    using System;

    public interface IIdentityUser
    {
        string Id { get; }
        int CustomerId { get; }
        string Role { get; }
        string Name { get; }
        string Email { get; }
        string ExternalId { get; }
        string FirstName { get; }
        string LastName { get; }
        string Password { get; }
        UserType UserType { get; }
        string Language { get; }
        bool ResetPasswordDuringNextLogin { get; }
        bool IsUsePolicyAccepted { get; }
        DateTimeOffset? LastModified { get; }
        DateTimeOffset? ValidUntil { get; }
        bool IsDeleted { get; }
    }
}
