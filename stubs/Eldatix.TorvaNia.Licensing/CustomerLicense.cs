// Stand-in for the Eldatix.TorvaNia.Licensing library (not the real library).
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Licensing.Data
{
    /// <summary>
    /// A customer's licence as read from its licence file.
    /// </summary>
    public class CustomerLicense
    {
        public string CustomerId { get; set; }

        public string CustomerSecret { get; set; }

        public int? BrandId { get; set; }

        public string CustomerShortName { get; set; }

        public string CustomerCountry { get; set; }

        public string DistributorId { get; set; }

        public bool IsDisabled { get; set; }

        public DateTimeOffset? ExpirationDate { get; set; }

        public List<string> FeatureFlags { get; set; } = new List<string>();
    }

    public enum LicenseStatus
    {
        Missing,
        Invalid,
        Expired,
        Disabled,
        Valid
    }
}
