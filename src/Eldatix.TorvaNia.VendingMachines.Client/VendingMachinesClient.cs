namespace Eldatix.TorvaNia.VendingMachines.Client
{
    using System;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using Configuration;
    using Contracts;
    using IdentityModel.Client;
    using Newtonsoft.Json;
    using Proxies;
    using Security;
    using Security.Proxy;

    /// <summary>
    /// Calls the VendingMachine controller of the shop floor interface ({ShopFloorInterfaceBaseUri}/VendingMachine/).
    /// </summary>
    public class VendingMachinesClient : IVendingMachinesClient
    {
        private readonly string _accessToken;

        /// <summary>
        /// With a null token, every post fetches one from the shop floor interface token provider.
        /// </summary>
        public VendingMachinesClient(string accessToken = null)
        {
            _accessToken = accessToken;
        }

        public Task InitializeMachinesAsync(int customerId, string deviceId, InitializeReason reason)
        {
            return PostAsync("InitializeMachines", new InitializeSettings { CustomerId = customerId, DeviceId = deviceId, Reason = reason });
        }

        public Task UpdateConfigurationAsync(UpdateConfigurationProxy configuration)
        {
            return PostAsync("UpdateConfiguration", configuration);
        }

        private async Task PostAsync(string action, object body)
        {
            // Each call uses a new HttpClient, disposed after the response. The token and
            // BaseAddress are set on it before its only request.
            using (var client = HttpClientProxyFactory.Create())
            {
                var accessToken = _accessToken ?? await TokenProviderFactory.ShopFloorInterfaceInstance.GetAccessTokenAsync("vending_machines_client", "shop_floor_interface_api").ConfigureAwait(false);
                client.SetBearerToken(accessToken);
                // The trailing slash matters: "InitializeMachines" resolves to
                // "{base}/VendingMachine/InitializeMachines". Without the slash, the relative
                // action would replace the "VendingMachine" segment.
                client.BaseAddress = new Uri(ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/VendingMachine/");

                var response = await client.PostAsync(action, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).ConfigureAwait(false);
                // Any non-2xx status throws HttpRequestException; the response body is never read.
                response.EnsureSuccessStatusCode();
            }
        }
    }

    public class VendingMachinesClientFactory : IVendingMachineClientFactory
    {
        public IVendingMachinesClient Create()
        {
            // Clients made here carry no fixed token, so each post fetches one.
            return new VendingMachinesClient();
        }
    }
}
