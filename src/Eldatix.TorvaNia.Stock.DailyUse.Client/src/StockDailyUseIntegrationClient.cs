using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using Eldatix.TorvaNia.Stock.Integration;
using IdentityModel.Client;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Stock.DailyUse.Client
{
    /// <summary>
    /// Posts to {ShopFloorInterfaceBaseUri}/StockDailyUse/StockDailyUseIntegration/ with the shop-floor token.
    /// A non-success status throws HttpRequestException.
    /// </summary>
    internal sealed class StockDailyUseIntegrationClient : IStockDailyUseIntegrationClient
    {
        public Task ConsumeTrajectoryTransactionAsync(StockTrajectoryTransaction transaction)
            => PostAsync("ConsumeTransaction", transaction);

        public Task ConsumeTrajectoryQuantityChangedAsync(TrajectoryQuantityChangedNotification notification)
            => PostAsync("ConsumeQuantityChanged", notification);

        public Task ConsumeTrajectoryLowQuantityAsync(TrajectoryLowQuantityNotification notification)
            => PostAsync("ConsumeLowQuantity", notification);

        public Task SynchronizeDeviceAccessAsync(string storageDeviceId)
            => PostAsync($"SynchronizeDeviceAccess?storageDeviceId={Uri.EscapeDataString(storageDeviceId)}", null);

        public Task SynchronizeStorageDeviceAssignmentsAsync(string storageDeviceId)
            => PostAsync($"SynchronizeDeviceAssignments?storageDeviceId={Uri.EscapeDataString(storageDeviceId)}", null);

        private static async Task PostAsync(string action, object body)
        {
            using (var client = HttpClientProxyFactory.Create())
            {
                var accessToken = await TokenProviderFactory.ShopFloorInterfaceInstance.GetAccessTokenAsync("vending_machines_client", "shop_floor_interface_api").ConfigureAwait(false);
                client.SetBearerToken(accessToken);
                client.BaseAddress = new Uri(ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/StockDailyUse/StockDailyUseIntegration/");

                var content = new StringContent(body == null ? string.Empty : JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(action, content).ConfigureAwait(false);

                response.EnsureSuccessStatusCode();
            }
        }
    }
}
