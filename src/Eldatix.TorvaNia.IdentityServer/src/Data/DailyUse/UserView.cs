/*
 * User row read from AccessControl.UserView. It holds credentials, profile and language, lockout
 * and login-attempt tracking, validity, group and permission links, and audit fields, with Version
 * used for optimistic concurrency.
 */
using System;

namespace Eldatix.TorvaNia.IdentityServer.Data.DailyUse
{
    internal sealed class UserView
    {
        /// <summary>
        /// Configured as the primary key in IdentityDailyUseDbContext. Id is a separate string
        /// identifier and is not the key.
        /// </summary>
        public int InternalId { get; set; }

        public string Id { get; set; }

        public int CustomerId { get; set; }

        public string Name { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }

        public string UserName { get; set; }

        public string UserSurname { get; set; }

        public string Language { get; set; }

        public bool IsLicenceAccepted { get; set; }

        public bool ResetPasswordDuringNextLogin { get; set; }

        public bool IsLocked { get; set; }

        public DateTimeOffset? LockedUntil { get; set; }

        public int InvalidLoginAttempts { get; set; }

        public DateTimeOffset? LastLoginAttempt { get; set; }

        public DateTimeOffset? ValidUntil { get; set; }

        public string UserGroupId { get; set; }
        public string AccessPermissionsId { get; set; }

        public bool IsAclGenerated { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Concurrency token: a save succeeds only while the stored value still equals the value
        /// that was loaded.
        /// </summary>
        public int Version { get; set; }

        public string ModifiedBy { get; set; }

        public DateTimeOffset LastModified { get; set; }
    }
}
