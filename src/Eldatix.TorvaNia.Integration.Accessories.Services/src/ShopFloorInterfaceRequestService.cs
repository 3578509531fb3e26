/*
 * Calls the shop-floor REST interface on behalf of this device. It reads the auto-update schedule
 * and the time-zone settings, and posts system events when an auto update starts or lacks
 * privileges. Each public method passes a lambda to RequestToShopFloorInterfaceAsync, which builds
 * an authenticated client, runs the lambda, and turns any exception into a log entry and a default
 * result. Besides the static settings it reads, no state is kept between calls.
 */
using Newtonsoft.Json;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Integration.Accessories.Contracts;
using Eldatix.TorvaNia.Integration.Accessories.Contracts.Services;
using Eldatix.TorvaNia.Integration.Accessories.Crosscutting;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Integration.Accessories.Services
{
    internal class ShopFloorInterfaceRequestService : IShopFloorInterfaceRequestService
    {
        public Task<TimeSpan?> GetAutoUpdateStartTimeAsync()
        {
            // Expects a body shaped like {"value":[{...}]}. SingleOrDefault gives null for an
            // empty array and throws for more than one entry; that exception comes back from the
            // helper as null.
            return RequestToShopFloorInterfaceAsync(async httpClient =>
            {
                var autoUpdateSettingsResponse = await httpClient.GetAsync($"{ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri}/StockDailyUse/DeviceViews").ConfigureAwait(false);
                autoUpdateSettingsResponse.EnsureSuccessStatusCode();

                var responseModel = new
                {
                    ShouldAutoUpdate = false,
                    AutoUpdateAtHours = (int?)null,
                    AutoUpdateAtMinutes = (int?)null
                };

                var model = JsonConvert.DeserializeAnonymousType(await autoUpdateSettingsResponse.Content.ReadAsStringAsync().ConfigureAwait(false), new { value = new[] { responseModel } }).value.SingleOrDefault();

                // No entry, or auto update turned off or not given, means there is no start time.
                if (model?.ShouldAutoUpdate != true)
                {
                    return (TimeSpan?)null;
                }

                // For example, hours 2 and minutes 30 give 02:30:00. If auto update is on but
                // either part is null, .Value throws and the helper returns null.
                return new TimeSpan(model.AutoUpdateAtHours.Value, model.AutoUpdateAtMinutes.Value, 0);
            });
        }

        public Task<TimeZoneInfoView> GetTimeZoneAsync()
        {
            return RequestToShopFloorInterfaceAsync(async httpClient =>
            {
                var timeZoneResponse = await httpClient.GetAsync($"{ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri}/StockDailyUse/Settings/Get").ConfigureAwait(false);
                timeZoneResponse.EnsureSuccessStatusCode();

                var replyModel = new
                {
                    // Obsolete, should use 'TimeZoneInfo' instead
                    TimeZone = string.Empty,
                    TimeZoneInfo = string.Empty,
                    TimeZoneDaylightAdjust = false
                };

                var model = JsonConvert.DeserializeAnonymousType(await timeZoneResponse.Content.ReadAsStringAsync().ConfigureAwait(false), replyModel);

                // TimeZone is used only when TimeZoneInfo is null, for example when it is missing
                // from the reply.
                return new TimeZoneInfoView { Id = model.TimeZoneInfo ?? model.TimeZone, SupportDaylightSaving = model.TimeZoneDaylightAdjust };
            });
        }

        /// <summary>
        /// Returns true once the server accepts the event; through the helper, any failure comes
        /// back as false.
        /// </summary>
        public Task<bool> CreateAutoUpdateStartedSystemEventAsync()
        {
            return RequestToShopFloorInterfaceAsync(async httpClient =>
            {
                var message = SystemEvent.CreateSystemInfoEvent(
                    EventCategory.Accessories,
                    "Accessories",
                    "Auto update started",
                    ConnectivitySettings.Instance.DeviceId,
                    $"Auto update of device '{ConnectivitySettings.Instance.DeviceId}' is going to be started.");

                var messageContent = new StringContent(JsonConvert.SerializeObject(message), Encoding.UTF8, "application/json");

                var response = await httpClient.PostAsync($"{ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri}/StockDailyUse/Logs/CreateSystemEvent", messageContent).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();

                return true;
            });
        }

        /// <summary>
        /// Same posting path as the start event, but it sends a warning-level event.
        /// </summary>
        public Task<bool> CreateAutoUpdateMissingPrivilegesSystemEventAsync()
        {
            return RequestToShopFloorInterfaceAsync(async httpClient =>
            {
                var message = SystemEvent.CreateSystemWarningEvent(
                    EventCategory.Accessories,
                    "Accessories",
                    "Auto update failed",
                    ConnectivitySettings.Instance.DeviceId,
                    $"Auto update of device '{ConnectivitySettings.Instance.DeviceId}' cannot be started because of missing privilege.");

                var messageContent = new StringContent(JsonConvert.SerializeObject(message), Encoding.UTF8, "application/json");

                var response = await httpClient.PostAsync($"{ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri}/StockDailyUse/Logs/CreateSystemEvent", messageContent).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();

                return true;
            });
        }

        /// <summary>
        /// Creates a fresh client per request and disposes of it afterwards, so the headers set
        /// here apply only to this call. Every exception is logged and turned into default(T),
        /// which is null for the time values and view and false for the bool results. That includes
        /// a failed token request, a non-success status caught by EnsureSuccessStatusCode, and
        /// unreadable JSON. So for these methods, callers cannot tell a failure from an empty
        /// answer.
        /// </summary>
        private static async Task<T> RequestToShopFloorInterfaceAsync<T>(Func<HttpClient, Task<T>> request)
        {
            try
            {
                using (var httpClient = HttpClientProxyFactory.Create())
                {
                    // Gets a token for the named client and API before the request runs; it goes
                    // out as a Bearer header together with the DeviceId header.
                    var tokenProvider = TokenProviderFactory.ShopFloorInterfaceInstance;
                    var authenticationToken = await tokenProvider
                        .GetAccessTokenAsync("vending_machines_client", "shop_floor_interface_api")
                        .ConfigureAwait(false);

                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authenticationToken);
                    httpClient.DefaultRequestHeaders.Add("DeviceId", ConnectivitySettings.Instance.DeviceId);

                    return await request(httpClient);
                }
            }
            catch (Exception exception)
            {
                AccessoriesIntegrationEventSource.Log.Failure(exception);
                return default(T);
            }
        }
    }
}
