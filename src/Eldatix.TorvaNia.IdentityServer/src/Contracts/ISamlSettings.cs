/*
 * Mutable SAML sign-on configuration: enable flag, endpoint URLs, certificate thumbprint and
 * entity id.
 */
namespace Eldatix.TorvaNia.IdentityServer.Contracts
{
    public interface ISamlSettings
    {
        bool IsSamlEnabled { get; set; }
        string LoginUrl { get; set; }
        string LogoutUrl { get; set; }
        string CertificateThumbprint { get; set; }
        string EntityId { get; set; }
        string LoginConsumerUrl { get; set; }
    }
}
