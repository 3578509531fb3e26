using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;
using Eldatix.TorvaNia.AccessControl.Client.Proxies;
using Eldatix.TorvaNia.AccessControl.Proxies;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using IdentityModel.Client;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.AccessControl.Client
{
    public interface IAccessControlClient
    {
        Task<IEnumerable<UserProxy>> GetUsersAsync();

        Task<IReadOnlyDictionary<string, List<SettingValueProxy>>> GetAccessControlSettingDefaultsAsync();

        Task<IEnumerable<UserProxy>> GetUsersSpecialAsync();

        Task<IEnumerable<UserGroupProxy>> GetUserGroupsAsync();

        Task<CustomerMaxDeviceInfoProxy> GetCustomerMaxDeviceInfo(int customerId);

        Task<CustomerProxy> GetCustomerAsync();
    }

    public interface IAccessControlClientFactory
    {
        IAccessControlClient Create();
    }

    public class AccessControlClientFactory : IAccessControlClientFactory
    {
        public IAccessControlClient Create() => new AccessControlClient();
    }

    /// <summary>
    /// Web API calls to the access control module under {AdministrationBaseUri}/AccessControl/, with the admin portal token.
    /// A non-success status throws HttpRequestException.
    /// </summary>
    public class AccessControlClient : IAccessControlClient
    {
        internal AccessControlClient()
        {
        }

        public async Task<IEnumerable<UserProxy>> GetUsersAsync()
        {
            var users = JsonConvert.DeserializeAnonymousType(await GetStringAsync("Users").ConfigureAwait(false), new { Value = new UserProxy[0] });
            return users.Value;
        }

        public async Task<IReadOnlyDictionary<string, List<SettingValueProxy>>> GetAccessControlSettingDefaultsAsync()
        {
            return JsonConvert.DeserializeObject<Dictionary<string, List<SettingValueProxy>>>(
                await GetStringAsync("AccessControlSettingGroup/GetSettingDefaults").ConfigureAwait(false));
        }

        /// <summary>
        /// Every user of the customer, deleted ones included, so that names recorded in past operations still resolve.
        /// </summary>
        public async Task<IEnumerable<UserProxy>> GetUsersSpecialAsync()
        {
            var users = JsonConvert.DeserializeAnonymousType(await GetStringAsync("Users/Special").ConfigureAwait(false), new { Value = new UserProxy[0] });
            return users.Value;
        }

        public async Task<IEnumerable<UserGroupProxy>> GetUserGroupsAsync()
        {
            var groups = JsonConvert.DeserializeAnonymousType(await GetStringAsync("UserGroups").ConfigureAwait(false), new { Value = new UserGroupProxy[0] });
            return groups.Value;
        }

        /// <summary>
        /// The customer's device limits; a null limit means unlimited.
        /// </summary>
        public async Task<CustomerMaxDeviceInfoProxy> GetCustomerMaxDeviceInfo(int customerId)
        {
            return JsonConvert.DeserializeObject<CustomerMaxDeviceInfoProxy>(
                await GetStringAsync($"Customers({customerId})/MaxDeviceInfo").ConfigureAwait(false));
        }

        /// <summary>
        /// The customer of the current principal.
        /// </summary>
        public async Task<CustomerProxy> GetCustomerAsync()
        {
            return JsonConvert.DeserializeObject<CustomerProxy>(
                await GetStringAsync($"Customers({Thread.CurrentPrincipal.GetCustomerId()})").ConfigureAwait(false));
        }

        private static async Task<string> GetStringAsync(string relativeUri)
        {
            var accessToken = await TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("tasks_client", "admin_portal_api").ConfigureAwait(false);
            using (var client = HttpClientProxyFactory.Create())
            {
                client.SetBearerToken(accessToken);
                client.BaseAddress = new Uri($"{ConnectivitySettings.Instance.AdministrationBaseUri}/AccessControl/");
                var response = await client.GetAsync(relativeUri).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }
    }
}
