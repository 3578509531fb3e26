using System;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.OData;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Clients;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Clients
{
    /// <summary>
    /// OData calls to the stock administration under the given base URI, with the admin portal token of the
    /// synchronization client. A posted entry comes back as the service created it.
    /// </summary>
    public class StockODataClient : IStockODataClient
    {
        private readonly ODataClient _client;

        public StockODataClient(string baseUri)
        {
            _client = new ODataClient(new ODataClientConfiguration
            {
                BaseUri = new Uri(baseUri),
                TokenProvider = TokenProviderFactory.AdminPortalInstance,
                Authentication = new ODataClientAuthentication { ClientId = "synchronization_client", Scope = "admin_portal_api" }
            });
        }

        public Task PutEntityAsync(IEntity entity, CancellationToken token)
        {
            return ODataClient.WrapODataRequestExceptionAsync(() => _client.Client.For(entity.GetType().Name + "s").Key(entity.Id).Set(entity).UpdateEntryAsync());
        }

        public Task<DeviceInformation> PostDeviceInformationAsync(DeviceInformation deviceInfo, CancellationToken token)
        {
            return PostAsync("DeviceInformations", deviceInfo, token);
        }

        public Task<ItemLocationQuantity> PostQuantityAsync(ItemLocationQuantity quantity, CancellationToken token)
        {
            return PostAsync("ItemLocationQuantities", quantity, token);
        }

        public Task<DailyUseItemDeviceAssignment> PostItemDeviceAssignment(DailyUseItemDeviceAssignment assignment, CancellationToken token)
        {
            return PostAsync("ItemDeviceAssignments", assignment, token);
        }

        public Task<DailyUseItemLocationAssignment> PostItemLocationAssignment(DailyUseItemLocationAssignment assignment, CancellationToken token)
        {
            return PostAsync("ItemLocationAssignments", assignment, token);
        }

        private Task<T> PostAsync<T>(string entitySet, T entry, CancellationToken token) where T : class
        {
            return ODataClient.WrapODataRequestExceptionAsync(() => _client.Client.For<T>(entitySet).Set(entry).InsertEntryAsync(token));
        }
    }
}
