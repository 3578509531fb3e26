/*
 * Management-schema customer record with brand, short name, secret, disabled flag and client
 * credentials. No key is configured for it, so EF Core uses the string Id by convention, not
 * InternalId.
 */
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.IdentityServer.Data.Management
{
    internal sealed class Customer
    {
        public int InternalId { get; set; }

        public string Id { get; set; }

        public TorvaNiaBrand BrandId { get; set; }

        public string ShortName { get; set; }

        public string Secret { get; set; }

        public bool IsDisabled { get; set; }

        public string ApexClientId { get; set; }

        public string ApexSecret { get; set; }
    }
}
