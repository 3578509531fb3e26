/*
 * Management-schema user account with contact details, password, soft deletion and audit fields.
 * Version is nullable here, unlike the int Version on UserView.
 */
using System;

namespace Eldatix.TorvaNia.IdentityServer.Data.Management
{
    internal sealed class User
    {
        public int InternalId { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }

        public string MobilePhone { get; set; }

        public bool IsDeleted { get; set; }
        public int? Version { get; set; }

        public string ModifiedBy { get; set; }

        public DateTimeOffset LastModified { get; set; }
    }
}
