using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Notifications.DailyUse.State
{
    /// <summary>
    /// Hub state shared by every instance of a scaled-out server: one table row a connection (partition = hub,
    /// row = connection id) in the storage account of the scalability settings.
    /// </summary>
    public sealed class CloudStorageHubState : IHubState
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(1);
        private readonly CloudTable _table;

        public CloudStorageHubState()
        {
            var account = CloudStorageAccount.Parse(ScalabilitySettings.Instance.BlobStorageConnectionString ?? StorageSettings.Instance.ConnectionString);
            _table = account.CreateCloudTableClient().GetTableReference("DailyUseNotificationHubState");
            _table.CreateIfNotExists();
        }

        public void AddOrUpdate(string connectionId, int customerId, string userName, string hubName)
        {
            var entity = new DynamicTableEntity(hubName, connectionId);
            entity.Properties["CustomerId"] = new EntityProperty(customerId);
            entity.Properties["UserName"] = new EntityProperty(userName);
            _table.Execute(TableOperation.InsertOrReplace(entity));
        }

        public bool TryRemove(string connectionId, int customerId, string userName, string hubName)
        {
            try
            {
                _table.Execute(TableOperation.Delete(new DynamicTableEntity(hubName, connectionId) { ETag = "*" }));
                return true;
            }
            catch (StorageException e) when (e.RequestInformation?.HttpStatusCode == (int)HttpStatusCode.NotFound)
            {
                return false;
            }
        }

        public Task WaitForConnectionAsync(string method, string hubName, CancellationToken cancellationToken)
            => WaitAsync(TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, hubName),
                () => NotificationEventSource.Log.WaitingForAnyConnectionToSignalRHub(method, hubName),
                () => NotificationEventSource.Log.WaitingForAnyConnectionToSignalRHubCancelled(method, hubName), cancellationToken);

        public Task WaitForConnectionAsync(int customerId, string method, string hubName, CancellationToken cancellationToken)
            => WaitAsync(TableQuery.CombineFilters(
                    TableQuery.GenerateFilterCondition("PartitionKey", QueryComparisons.Equal, hubName),
                    TableOperators.And,
                    TableQuery.GenerateFilterConditionForInt("CustomerId", QueryComparisons.Equal, customerId)),
                () => NotificationEventSource.Log.WaitingForCustomerConnectionToSignalRHub(customerId, method, hubName),
                () => NotificationEventSource.Log.WaitingForCustomerConnectionToSignalRHubCancelled(customerId, method, hubName), cancellationToken);

        private async Task WaitAsync(string filter, Action waiting, Action cancelled, CancellationToken cancellationToken)
        {
            var query = new TableQuery<DynamicTableEntity>().Where(filter).Take(1);
            var logged = false;
            while (true)
            {
                var found = await _table.ExecuteQuerySegmentedAsync(query, null).ConfigureAwait(false);
                if (found.Results.Any())
                {
                    return;
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    cancelled();
                    return;
                }

                if (!logged)
                {
                    waiting();
                    logged = true;
                }

                try
                {
                    await Task.Delay(PollInterval, cancellationToken).ConfigureAwait(false);
                }
                catch (TaskCanceledException)
                {
                }
            }
        }
    }
}
