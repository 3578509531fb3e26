/*
 * Requests a client-credentials token with the master key as the secret, putting the current
 * principal's customer id and its single brand id into the token URI.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Security
{
    internal sealed class MasterTokenProvider : TokenProvider
    {
        public MasterTokenProvider(string authBaseUri)
            : base(authBaseUri)
        {
        }

        protected override Task<TokenResponse> GetTokenResponseAsync(string clientId, string scope, CancellationToken token)
        {
            string masterKey = SecuritySettings.Instance.MasterKey;
            string escapedMasterKey = System.Web.HttpUtility.UrlEncode(masterKey, System.Text.Encoding.UTF8);

            int customerId;
            // Stays 0 if the cust_id claim is missing or not an int.
            Thread.CurrentPrincipal.TryGetCustomerId(out customerId);

            // Throws SecurityException when the principal has no brand claim, and
            // InvalidOperationException when it has several.
            int brandId = Thread.CurrentPrincipal.GetBrandIds().Single();

            string uri = _authBaseUri + $"?masterKey={escapedMasterKey}&customerId={customerId}&brandId={brandId}";

            return GetClientCredentialsTokenResponseAsync(uri, clientId, masterKey, scope, token);
        }
    }
}
