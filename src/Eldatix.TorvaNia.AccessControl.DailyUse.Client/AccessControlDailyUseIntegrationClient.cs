using System;
using System.Net.Http;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using IdentityModel.Client;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Client
{
    /// <summary>
    /// Posts to {ShopFloorInterfaceBaseUri}/AccessControlDailyUse/AccessControlDailyUseIntegration/ with
    /// the shop-floor token. A non-success status throws HttpRequestException.
    /// </summary>
    internal sealed class AccessControlDailyUseIntegrationClient : IAccessControlDailyUseIntegrationClient
    {
        public async Task SynchronizeTrajectoryUsersAsync(string serialNumber)
        {
            using (var client = HttpClientProxyFactory.Create())
            {
                var accessToken = await TokenProviderFactory.ShopFloorInterfaceInstance.GetAccessTokenAsync("vending_machines_client", "shop_floor_interface_api").ConfigureAwait(false);
                client.SetBearerToken(accessToken);
                client.BaseAddress = new Uri(ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/AccessControlDailyUse/AccessControlDailyUseIntegration/");

                var response = await client.PostAsync($"SynchronizeTrajectoryUsers?serialNumber={Uri.EscapeDataString(serialNumber)}", new StringContent(string.Empty)).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
            }
        }
    }

    public static class AccessControlDailyUseClientFactoryExtensions
    {
        public static IAccessControlDailyUseIntegrationClient CreateIntegrationClient(this IAccessControlDailyUseClientFactory factory) => new AccessControlDailyUseIntegrationClient();
    }
}
