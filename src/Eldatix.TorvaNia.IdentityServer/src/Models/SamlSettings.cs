using Eldatix.TorvaNia.IdentityServer.Contracts;

namespace Eldatix.TorvaNia.IdentityServer.Models
{
    /// <summary>
    /// A customer's SAML single sign-on settings, as the access-control settings give them.
    /// </summary>
    public sealed class SamlSettings : ISamlSettings
    {
        /// <summary>
        /// SAML switched off (the portals that have no SAML sign-in).
        /// </summary>
        public static SamlSettings Disabled => new SamlSettings { IsSamlEnabled = false };

        public bool IsSamlEnabled { get; set; }
        public string LoginUrl { get; set; }
        public string LogoutUrl { get; set; }
        public string CertificateThumbprint { get; set; }
        public string EntityId { get; set; }
        public string LoginConsumerUrl { get; set; }
    }
}
