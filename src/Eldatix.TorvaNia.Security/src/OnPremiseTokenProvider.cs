/*
 * Requests a client-credentials token from configured values only. The URL-encoded customer
 * secret, the customer id and the brand id go into the token URI, and the customer secret is the
 * client secret. The current principal is never read, so all callers share one cache entry per
 * client and scope.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Security
{
    internal sealed class OnPremiseTokenProvider : TokenProvider
    {
        public OnPremiseTokenProvider(string authBaseUri)
            : base(authBaseUri)
        {
        }

        protected override Task<TokenResponse> GetTokenResponseAsync(string clientId, string scope, CancellationToken token)
        {
            string customerSecret = SecuritySettings.Instance.CustomerSecret;
            string escapedCustomerSecret = System.Web.HttpUtility.UrlEncode(customerSecret, System.Text.Encoding.UTF8);

            var customerId = SecuritySettings.Instance.CustomerId;
            // Exactly one brand must be configured, because Single throws for none or for several.
            var brandId = SecuritySettings.Instance.Brands.Single();

            string uri = _authBaseUri + $"?customerSecret={escapedCustomerSecret}&customerId={customerId}&brandId={brandId}";

            return GetClientCredentialsTokenResponseAsync(uri, clientId, customerSecret, scope, token);
        }
    }
}
