/*
 * Wraps requests to the backend HTTP API. SetContext must run first, because it builds the
 * BackendHttpClient that every request method uses. The private helpers handle OData responses:
 * queries read the JSON "value" array into a list, the first-value helper takes its first element,
 * and actions are posted with "@odata.context" stripped from the reply. The public methods map
 * fixed resource paths onto these helpers or return the response text directly.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Eldatix.TorvaNia.Core.Services;
using TorvaNia.Core.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.ShopFloorInterface.Services
{
    public class BackendClient
    {
        private readonly IHttpClientFactory _httpClientFactory;
        /// <summary>
        /// This stays null until SetContext runs. Each later call replaces it, so requests carry
        /// the most recently set token.
        /// </summary>
        private BackendHttpClient _httpClient;

        public BackendClient(IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;
        }

        public void SetContext(string bearerToken)
        {
            _httpClient = new BackendHttpClient(_httpClientFactory, bearerToken);
        }

        private async Task<T> GetODataFirstValueAsync<T>(string resourceUri, string deviceId = null) where T : class
        {
            var result = await GetODataQueryDataAsync<T>(resourceUri, deviceId);

            // The result is null when the list is null or empty.
            return result?.FirstOrDefault();
        }

        private async Task<List<T>> GetODataQueryDataAsync<T>(string resourceUri, string deviceId = null)
        {
            var data = await _httpClient.TryGetDataAsync(resourceUri, deviceId).ConfigureAwait(false);
            // The anonymous template reads only the "value" property. For example,
            // {"value":[{"Id":"a"}]} gives a one-item list.
            var result = JsonConvert.DeserializeAnonymousType(data, new { value = new List<T>() });

            return result?.value;
        }

        private async Task<Object> InvokeODataActionAsync(string resourceUri, string deviceId = null)
        {
            var data = await _httpClient.PostDataAsync(resourceUri, deviceId).ConfigureAwait(false);
            // The cast expects a JSON object. Removing the OData context annotation leaves only
            // the action's own fields.
            var result = JsonConvert.DeserializeObject(data);
            ((JObject)result)?.Remove("@odata.context");

            return result;
        }
        public Task<string> GetSettingsViewAsync()
        {
            return _httpClient.TryGetDataAsync("StockDailyUse/Settings/Get");
        }
        public Task<string> GetAccessPermissionsViewAsync()
        {
            return _httpClient.GetDataAsync("StockDailyUse/ShopFloorPrivileges/Get");
        }

        public async Task<int> GetDevicesCountAsync()
        {
            // Only Id is selected, since just the number of entries is used.
            var deviceList = await GetODataQueryDataAsync<object>("StockDailyUse/DeviceViews?$select=Id").ConfigureAwait(false);

            return deviceList?.Count ?? 0;
        }

        public async Task<UserSettings> GetUserSettings()
        {
            var userSettings = await _httpClient.TryGetDataAsync("AccessControlDailyUse/UserSettings/Get");

            // A null or empty response gives a default UserSettings instead of being deserialized.
            return string.IsNullOrEmpty(userSettings) ? new UserSettings() : JsonConvert.DeserializeObject<UserSettings>(userSettings);
        }

        public async Task<DeviceInfoView> GetDeviceInfoAsync(string deviceId)
        {
            // Single quotes are doubled to escape the OData string literal, so a'b becomes 'a''b'.
            // A null id gives ''. The expand option nests storage devices and their modules.
            var deviceInfo = await GetODataFirstValueAsync<DeviceInfoView>($"StockDailyUse/DeviceViews?$filter=Id eq '{deviceId?.Replace("'", "''")}'&$expand=StorageDevices($expand=StorageModules)");

            return deviceInfo;
        }
        public async Task<List<DeviceInfoView>> GetDeviceListAsync()
        {
            var deviceList = await GetODataQueryDataAsync<DeviceInfoView>($"StockDailyUse/DeviceViews?$expand=StorageDevices($expand=StorageModules)");

            return deviceList;
        }

        public async Task<string> GetRecycleLocation(string deviceId)
        {
            dynamic data = await InvokeODataActionAsync($"StockDailyUse/StockLocations/LocationsForRecycleList", deviceId);

            // The action's reply is serialized back to JSON text, or an empty string when there is
            // none.
            return data != null ? JsonConvert.SerializeObject(data) : string.Empty;
        }

        public async Task<string> GetCustomFields()
        {
            var data = await _httpClient.GetJsonDataAsync("StockDailyUse/CustomFields/GetNewOrLegacy");

            return data;
        }

        public async Task<bool> GetIsUpdateAvailableAsync()
        {
            // Any exception or empty response is reported as no update available.
            try
            {
                var result = await _httpClient.TryGetDataAsync("AccessoriesIntegration/Updates/UpdateAvailable").ConfigureAwait(false);

                if (!string.IsNullOrEmpty(result))
                {
                    // A missing IsUpdateAvailable property leaves the template's default of false.
                    var availability = JsonConvert.DeserializeAnonymousType(result, new { IsUpdateAvailable = false });
    
                    return availability.IsUpdateAvailable;
                }
            }
            catch
            {
            }

            return false;
        }
    }
}
