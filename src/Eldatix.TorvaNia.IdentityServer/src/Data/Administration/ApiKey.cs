/*
 * Row for an API key owned by a customer, with an optional expiration date and a soft-delete flag.
 */
using System;

namespace Eldatix.TorvaNia.IdentityServer.Data.Administration
{
    internal sealed class ApiKey
    {
        public string Id { get; set; }

        public int CustomerId { get; set; }

        public string Key { get; set; }

        public DateTimeOffset? ExpirationDate { get; set; }

        public bool IsDeleted { get; set; }
    }
}
