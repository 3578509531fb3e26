using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Integration.ImportItems.Client.Proxies;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using IdentityModel.Client;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.Integration.ImportItems.Client
{
    public interface IImportItemsSettingsClient
    {
        Task<IReadOnlyDictionary<string, List<SettingValueProxy>>> GetSettingDefaultsAsync();
    }

    public interface IImportItemsSettingsClientFactory
    {
        IImportItemsSettingsClient Create();
    }

    public class ImportItemsSettingsClientFactory : IImportItemsSettingsClientFactory
    {
        public IImportItemsSettingsClient Create() => new ImportItemsSettingsClient();
    }

    /// <summary>
    /// Settings of the item import integration under {AdministrationBaseUri}/Integration/ImportItems/, with the admin portal token.
    /// A non-success status throws HttpRequestException.
    /// </summary>
    public class ImportItemsSettingsClient : IImportItemsSettingsClient
    {
        internal ImportItemsSettingsClient()
        {
        }

        public async Task<IReadOnlyDictionary<string, List<SettingValueProxy>>> GetSettingDefaultsAsync()
        {
            var accessToken = await TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("tasks_client", "admin_portal_api").ConfigureAwait(false);
            using (var client = HttpClientProxyFactory.Create())
            {
                client.SetBearerToken(accessToken);
                client.BaseAddress = new Uri($"{ConnectivitySettings.Instance.AdministrationBaseUri}/Integration/ImportItems/");
                var response = await client.GetAsync("ImportItemsSettingGroup/GetSettingDefaults").ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<Dictionary<string, List<SettingValueProxy>>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }
    }
}
