/*
 * Read model for the AccessControl.CustomerSettingsView table mapped in IdentityDailyUseDbContext.
 * It combines customer fields (brand, short name, cloud URL, state, trial, message, client
 * credentials, legal acceptance) with a settings payload and its MIME type.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
using System;

namespace Eldatix.TorvaNia.IdentityServer.Data.DailyUse
{
    internal sealed class CustomerSettingsView
    {
        /// <summary>
        /// Primary key by EF Core convention, since the context configures no key for this entity.
        /// </summary>
        public string Id { get; set; }

        public int CustomerId { get; set; }

        public TorvaNiaBrand BrandId { get; set; }

        public string CustomerShortName { get; set; }

        public string CloudBaseUrl { get; set; }

        public CustomerState State { get; set; }

        public bool IsTrial { get; set; }

        public DateTimeOffset? TrialExpiration { get; set; }

        public string MessageToCustomer { get; set; }

        public string MimeType { get; set; }

        public byte[] Content { get; set; }

        public string ApexClientId { get; set; }

        public string ApexSecret { get; set; }

        public bool IsDeleted { get; set; }

        public DateTimeOffset? LegalDocumentsAccepted { get; set; }
    }
}
