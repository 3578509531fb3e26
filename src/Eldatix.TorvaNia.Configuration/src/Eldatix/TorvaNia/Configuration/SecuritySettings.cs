/*
 * Binds the Security section of keys, thumbprints and brand ids, and derives a merged brand list
 * and an effective security key from them.
 */
using System.Collections.Generic;
using System.Linq;


namespace Eldatix.TorvaNia.Configuration
{
    public class SecuritySettings : Settings<SecuritySettings>
    {
        private static SecuritySettings _settings = new SecuritySettings();

        public static SecuritySettings Instance => _settings.Get();

        public SecuritySettings() : base(sectionName: "Security" )
        {
        }

        public string IdentityServerCertificateThumbprint { get; set; }

        public string CookieProtectionCertificateThumbprint { get; set; }

        public bool UseNewSigningKey { get; set; }

        public string EncryptKey { get; set; }

        public string CustomerSecret { get; set; }

        public string MasterKey { get; set; }

        public string SubscriptionsApiKey { get; set; }

        public int? BrandId { get; set; }

        public int[] BrandIds { get; set; }

        public int CustomerId { get; set; }

        /// <summary>
        /// Built anew on each read, with BrandId first and then BrandIds, keeping duplicates.
        /// Example: BrandId 3 and BrandIds [5, 3] give [3, 5, 3]; with both unset, the result is an
        /// empty array.
        /// </summary>
        public IReadOnlyCollection<int> Brands => (BrandId.HasValue ? new[] { BrandId.Value } : new int[0]).Concat(BrandIds ?? new int[0]).ToArray();

        /// <summary>
        /// CustomerSecret is used unless it is null, in which case MasterKey is returned.
        /// </summary>
        public string SecurityKey => CustomerSecret ?? MasterKey;

        public string LicenseSignatureKey { get; set; }
    }
}
