/*
 * Per-customer one-time credential for a user, storing a password value, the authentication method
 * it applies to, and a soft-delete flag.
 */
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;

namespace Eldatix.TorvaNia.IdentityServer.Data.DailyUse
{
    internal sealed class OneTimeCredential
    {
        public string Id { get; set; }

        public int CustomerId { get; set; }

        public bool IsDeleted { get; set; }

        public string UserId { get; set; }

        public string Password { get; set; }

        public AuthenticationMethod Method { get; set; }
    }
}
