/*
 * Extends the user with what a sign-in needs: allowed access flags, chosen authentication method,
 * lockout state and times, claims, and a password check.
 */
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
using System;
using System.Collections.Generic;
using System.Security.Claims;

namespace Eldatix.TorvaNia.IdentityServer.Contracts
{
    public interface IIdentityUserProfile : IIdentityUser
    {
        Func<bool> CanUpdateApplication { get; }
        bool AreAclGenerated { get; }
        AllowedAccess AllowedAccess { get; }
        /// <summary>
        /// Returns a three-way result, so a match against a temporary password is told apart from a
        /// normal match.
        /// </summary>
        PasswordMatchingType IsPasswordMatching(string password);
        AuthenticationMethod? AuthenticationMethod { get; }
        DateTimeOffset? TemporaryPasswordUntil { get; }
        bool IsLocked { get; }
        int InvalidLoginAttempts { get; }
        DateTimeOffset? LockedUntil { get; }
        DateTimeOffset? LastLoginAttempt { get; }
        IReadOnlyCollection<Claim> Claims { get; }
    }
}
