/*
 * Stores a per-customer binary settings payload with its MIME type. IsDeleted marks the row as
 * soft-deleted.
 */
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;

namespace Eldatix.TorvaNia.IdentityServer.Data.Administration
{
    internal sealed class CustomerSettings
    {
        public string Id { get; set; }

        public int CustomerId { get; set; }

        public string MimeType { get; set; }

        public byte[] Content { get; set; }

        public bool IsDeleted { get; set; }
    }
}
