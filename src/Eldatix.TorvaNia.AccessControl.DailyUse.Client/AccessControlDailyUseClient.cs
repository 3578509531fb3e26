using System;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using IdentityModel.Client;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Client
{
    /// <summary>
    /// Client of the access control daily-use service ({ShopFloorInterfaceBaseUri}/AccessControlDailyUse/),
    /// with the shop-floor token of the terminal's service client.
    /// </summary>
    internal sealed class AccessControlDailyUseClient : IAccessControlDailyUseClient
    {
        public async Task<SettingsView> GetSettingsAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var client = await CreateClientAsync(cancellationToken).ConfigureAwait(false))
            {
                var response = await client.GetAsync("AccessControlDailyUseSettingsView/Get", cancellationToken).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<SettingsView>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }

        public async Task<OneTimeCredentialProxy> CreateOneTimeAccessAsync(string key, int keyType)
        {
            using (var client = await CreateClientAsync(CancellationToken.None).ConfigureAwait(false))
            {
                var response = await client.PostAsync(
                    $"UserKeys/CreateOneTimeAccess?key={Uri.EscapeDataString(key)}&type={keyType}",
                    new StringContent(string.Empty)).ConfigureAwait(false);
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                // The service refuses a key that no single user owns with the reason's key as message.
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    throw new OneTimeAccessException(content.Trim('"'));
                }

                response.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<OneTimeCredentialProxy>(content);
            }
        }

        public Task<IEnumerable<UserViewProxy>> GetUsersAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            return GetValuesAsync<UserViewProxy>("UserViews", cancellationToken);
        }

        public Task<IEnumerable<UserGroupViewProxy>> GetUserGroupsAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            return GetValuesAsync<UserGroupViewProxy>("UserGroupViews", cancellationToken);
        }

        public async Task<UserViewProxy> GetUserAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            var users = await GetValuesAsync<UserViewProxy>($"UserViews?$filter=Name eq '{Uri.EscapeDataString(name.Replace("'", "''"))}'", cancellationToken).ConfigureAwait(false);
            return users.FirstOrDefault();
        }

        /// <summary>
        /// Reads an OData entity set, whose body wraps the entities as { "value": [...] }.
        /// </summary>
        private static async Task<IEnumerable<T>> GetValuesAsync<T>(string entitySet, CancellationToken cancellationToken)
        {
            using (var client = await CreateClientAsync(cancellationToken).ConfigureAwait(false))
            {
                var response = await client.GetAsync(entitySet, cancellationToken).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return JsonConvert.DeserializeAnonymousType(content, new { value = new T[0] }).value;
            }
        }

        private static async Task<HttpClient> CreateClientAsync(CancellationToken cancellationToken)
        {
            var client = HttpClientProxyFactory.Create();
            var accessToken = await TokenProviderFactory.ShopFloorInterfaceInstance.GetAccessTokenAsync("vending_machines_client", "shop_floor_interface_api", cancellationToken).ConfigureAwait(false);
            client.SetBearerToken(accessToken);
            client.BaseAddress = new Uri(ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri + "/AccessControlDailyUse/");
            return client;
        }
    }
}
