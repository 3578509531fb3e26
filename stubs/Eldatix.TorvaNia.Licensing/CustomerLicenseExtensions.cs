// Stand-in for the Eldatix.TorvaNia.Licensing library (not the real library).
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Licensing.Data;

namespace Eldatix.TorvaNia.Licensing.Extensions
{
    public static class CustomerLicenseExtensions
    {
        /// <summary>
        /// Missing without a licence; Disabled or Expired as the licence says; else Valid.
        /// </summary>
        public static LicenseStatus GetStatus(this CustomerLicense license)
        {
            if (license == null) return LicenseStatus.Missing;
            if (license.IsDisabled) return LicenseStatus.Disabled;
            if (license.ExpirationDate.HasValue && license.ExpirationDate.Value < DateTimeOffset.UtcNow) return LicenseStatus.Expired;
            return LicenseStatus.Valid;
        }

        /// <summary>
        /// The licence's expiration date, none without a licence.
        /// </summary>
        public static DateTimeOffset? GetExpireDate(this CustomerLicense license)
        {
            return license?.ExpirationDate;
        }

        /// <summary>
        /// The licence's feature flags; none unless the licence is valid.
        /// </summary>
        public static IEnumerable<string> GetFeatureFlags(this CustomerLicense license)
        {
            return license.GetStatus() == LicenseStatus.Valid ? license.FeatureFlags.ToList() : Enumerable.Empty<string>();
        }
    }
}
