/*
 * Customer account entity holding its brand, short name, cloud base URL, secret, disabled flag and
 * state, trial status with an optional end, an optional offline-time limit, the last connect time,
 * a message for the customer, client credentials and when legal documents were accepted.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
using System;

namespace Eldatix.TorvaNia.IdentityServer.Data.Administration
{
    internal sealed class Customer
    {
        public int Id { get; set; }

        public TorvaNiaBrand BrandId { get; set; }

        public string ShortName { get; set; }

        public string CloudBaseUrl { get; set; }

        public string Secret { get; set; }

        public bool IsDisabled { get; set; }

        public CustomerState State { get; set; }

        public string CountryCode { get; set; }

        public string DistributorId { get; set; }

        public bool IsTrial { get; set; }

        /// <summary>
        /// Null when no trial end is recorded. IsTrial is stored separately and does not depend on
        /// this value.
        /// </summary>
        public DateTimeOffset? TrialExpiration { get; set; }

        public bool IsMaxOfflineTimeEnabled { get; set; }

        /// <summary>
        /// Nullable, so a customer can have no limit value. IsMaxOfflineTimeEnabled is a separate
        /// flag stored alongside it.
        /// </summary>
        public int? MaxOfflineTime { get; set; }

        public DateTimeOffset? LastMMAConnectTime { get; set; }

        public string MessageToCustomer { get; set; }
        
        public string ApexClientId { get; set; }

        public string ApexSecret { get; set; }

        public DateTimeOffset? LegalDocumentsAccepted { get; set; }
    }
}
