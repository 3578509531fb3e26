using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Eldatix.TorvaNia.AccessControl.Client.Proxies;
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
