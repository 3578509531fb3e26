using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.Configuration;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using IdentityModel.Client;

namespace Eldatix.TorvaNia.Integration.Accessories.Client
{
    /// <summary>
    /// Hands data read by a vending machine's card reader to the accessories integration service
    /// ({BaseUri}/AccessoriesIntegration/), which treats it as data from its own readers, with the
    /// shop-floor token of the terminal's service client. Throws HttpRequestException on a non-success status.
    /// </summary>
    internal sealed class AccessoriesIntegrationClient : IAccessoriesIntegrationClient
    {
        public async Task ReceiveCardDataAsync(string data)
        {
            using (var client = await CreateClientAsync().ConfigureAwait(false))
            {
                var response = await client.PostAsync("ReceiveCardData", new StringContent("\"" + data + "\"", Encoding.UTF8, "application/json")).ConfigureAwait(false);

                response.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// The login methods the accessories attached to this machine offer (card readers, fingerprint reader, ...).
        /// </summary>
        public async Task<DailyUseUserKeyType[]> GetLoginMethodsAsync()
        {
            using (var client = await CreateClientAsync().ConfigureAwait(false))
            {
                var response = await client.GetAsync("GetLoginMethods").ConfigureAwait(false);

                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return JsonConvert.DeserializeObject<DailyUseUserKeyType[]>(json);
            }
        }

        private static async Task<HttpClient> CreateClientAsync()
        {
            var client = HttpClientProxyFactory.Create();
            var accessToken = await TokenProviderFactory.ShopFloorInterfaceInstance.GetAccessTokenAsync("vending_machines_client", "shop_floor_interface_api").ConfigureAwait(false);
            client.SetBearerToken(accessToken);
            client.BaseAddress = new Uri(ConnectivitySettings.Instance.BaseUri + "/AccessoriesIntegration/");
            return client;
        }
    }
}
