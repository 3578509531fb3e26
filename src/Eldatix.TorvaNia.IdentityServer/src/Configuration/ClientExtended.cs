/*
 * Adds per-client settings to the IdentityServer4 client model: switches for master key, customer
 * secret and API key use, a locale-claim requirement and a post-logout redirect base.
 */
using IdentityServer4.Models;

namespace Eldatix.TorvaNia.IdentityServer.Configuration
{
    internal sealed class ClientExtended : Client 
    {
        public bool AllowMasterKey { get; set; }
        public bool AllowCustomerSecret { get; set; }
        public bool AllowApiKey { get; set; }
        public bool RequiresLocaleClaim { get; set; }
        public string? PostLogoutRedirectUriBase { get; set; }
    }
}
