/*
 * Requests a client-credentials token for the caller's customer and brands, using the master key
 * as the client secret. The token URI carries the URL-encoded master key, the customer id and one
 * brandId parameter per brand. Brands come from the current principal, or from the configured
 * Brands when reading the principal fails.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Security
{
    internal sealed class CloudTokenProvider : TokenProvider
    {
        public CloudTokenProvider(string authBaseUri)
            : base(authBaseUri)
        {
        }

        protected override Task<TokenResponse> GetTokenResponseAsync(string clientId, string scope, CancellationToken token)
        {
            string masterKey = SecuritySettings.Instance.MasterKey;
            string escapedMasterKey = System.Web.HttpUtility.UrlEncode(masterKey, System.Text.Encoding.UTF8);

            // Stays 0 when the principal has no cust_id claim or its value is not an int, because
            // the returned flag is not checked.
            int customerId;
            Thread.CurrentPrincipal.TryGetCustomerId(out customerId);

            var brandIds = GetBrandIds();

            // For example, brands 3 and 7 append "&brandId=3&brandId=7".
            string uri = _authBaseUri + $"?masterKey={escapedMasterKey}&customerId={customerId}&{string.Join("&", brandIds.Select(x => $"brandId={x}"))}";

            return GetClientCredentialsTokenResponseAsync(uri, clientId, masterKey, scope, token);
        }

        private System.Collections.Generic.IReadOnlyCollection<int> GetBrandIds()
        {
            // Any exception, such as no brand claims or a non-numeric value, falls through to the
            // configured Brands.
            try
            {
                return Thread.CurrentPrincipal.GetBrandIds();
            }
            catch
            {
                // ignored
            }

            return SecuritySettings.Instance.Brands;
        }
    }
}
