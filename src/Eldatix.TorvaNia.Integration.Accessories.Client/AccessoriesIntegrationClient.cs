using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.Configuration;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Security.Proxy;

namespace Eldatix.TorvaNia.Integration.Accessories.Client
{
    /// <summary>
    /// Hands data read by a vending machine's card reader to the accessories integration service,
    /// which treats it as data from its own readers. Throws HttpRequestException on a non-success status.
    /// </summary>
    internal sealed class AccessoriesIntegrationClient : IAccessoriesIntegrationClient
    {
        public async Task ReceiveCardDataAsync(string data)
        {
            using (var client = HttpClientProxyFactory.Create())
            {
                client.BaseAddress = new Uri(ConnectivitySettings.Instance.BaseUri + "/Integration/Accessories/");

                var response = await client.PostAsync("ReceiveCardData", new StringContent("\"" + data + "\"", Encoding.UTF8, "application/json")).ConfigureAwait(false);

                response.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// The login methods the accessories attached to this machine offer (card readers, fingerprint reader, ...).
        /// </summary>
        public async Task<DailyUseUserKeyType[]> GetLoginMethodsAsync()
        {
            using (var client = HttpClientProxyFactory.Create())
            {
                client.BaseAddress = new Uri(ConnectivitySettings.Instance.BaseUri + "/Integration/Accessories/");

                var response = await client.GetAsync("GetLoginMethods").ConfigureAwait(false);

                response.EnsureSuccessStatusCode();

                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return JsonConvert.DeserializeObject<DailyUseUserKeyType[]>(json);
            }
        }
    }
}
