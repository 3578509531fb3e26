/*
 * A row of the AccessControl.User table, read and written through the administration context. It
 * holds a user's identity, login state and audit fields.
 */
using System;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;

namespace Eldatix.TorvaNia.IdentityServer.Data.Administration;

internal sealed class User
{
    /// <summary>
    /// This is the database key. The string Id is a separate column and is not the key.
    /// </summary>
    public int InternalId { get; set; }

    /// <summary>
    /// Internal user id
    /// </summary>
    public string Id { get; set; }

    public int CustomerId { get; set; }

    public string Name { get; set; }
    /// <summary>
    /// Nullable, so a row may carry no user type.
    /// </summary>
    public UserType? UserType { get; set; }

    /// <summary>
    /// MD5 hashed password
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// Email as username, MD5 hashed
    /// </summary>
    public string Email { get; set; }

    public string UserName { get; set; }

    public string UserSurname { get; set; }

    /// <summary>
    /// User language culture name in format {language}-{country|region} e.g. de-AT
    /// </summary>
    public string Language { get; set; }

    public bool IsLicenceAccepted { get; set; }

    public string ExternalId { get; set; }

    /// <summary>
    /// Password should be reset / changed during next user login
    /// </summary>
    public bool ResetPasswordDuringNextLogin { get; set; }

    public string TemporaryPassword { get; set; }

    public DateTimeOffset? TemporaryPasswordUntil { get; set; }

    /// <summary>
    /// User is locked if max invalid login attempts reached
    /// </summary>
    public bool IsLocked { get; set; }

    public DateTimeOffset? LockedUntil { get; set; }

    public int InvalidLoginAttempts { get; set; }

    public DateTimeOffset? LastLoginAttempt { get; set; }

    public DateTimeOffset? ValidUntil { get; set; }

    public string UserGroupId { get; set; }

    public bool IsDeleted { get; set; }

    /// <summary>
    /// Concurrency token: EF Core adds the original value to the conditions of updates and deletes.
    /// A save made after another writer has changed the row therefore throws.
    /// </summary>
    public int Version { get; set; }

    public string ModifiedBy { get; set; }

    public DateTimeOffset LastModified { get; set; }
}
