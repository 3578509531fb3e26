/*
 * Extends the customer with profile and status data: trial expiry, offline limit, disabled flag
 * and lifecycle state, plus display image, cloud URL, country, distributor and a message. Most
 * members are nullable.
 */
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Models.Lookups;
using System;

namespace Eldatix.TorvaNia.IdentityServer.Contracts
{
    public interface IIdentityCustomerProfile : IIdentityCustomer
    {
        string? ImageWebData { get; }
        DateTimeOffset? TrialExpireDate { get; }
        bool IsTrialPeriodExpired { get; }
        bool IsMaxOfflineTimeReached { get; }
        bool IsDisabled { get; }
        CustomerState? State { get; }
        string? CloudBaseUrl { get; }
        string? MessageToCustomer { get; }
        string? Country { get; }
        string? DistributorId { get; }
        /// <summary>
        /// This is the only settable member, so holders can record legal-document acceptance
        /// directly on the profile.
        /// </summary>
        DateTimeOffset? LegalDocumentsAccepted { get; set; }
    }
}
