/*
 * Persists tracking records as rows in Azure Table Storage, with one fixed table per kind of
 * record. Each overload collects request data, makes sure its table exists, then inserts entities.
 * An installation summary inserts one row per application. Partition and row keys come from
 * TrackingEntityBase, based on the request timestamp.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using Eldatix.AP.RESTServer.Infrastructure.Extensions;
using Eldatix.AP.Store.Common.Tracking;
using Eldatix.AP.Store.Module.Tracking.Models;

namespace Eldatix.AP.Store.Module.Tracking.Services
{
    internal class TableStorageTrackingService : BaseTrackingService
    {
        private readonly CloudTableClient _tableClient;

        public TableStorageTrackingService(string connectionString)
        {
            // Parse throws on a malformed connection string. The factory builds this service
            // during Configure, so bad tracking configuration stops start-up.
            var storageAccount = CloudStorageAccount.Parse(connectionString);

            _tableClient = storageAccount.CreateCloudTableClient();
        }

        /// <summary>
        /// Track pkg download
        /// </summary>
        /// <param name="request"></param>
        /// <param name="downloadTrackingData"></param>
        public override async Task Track(HttpRequestMessage request, PackageDownloadTrackingData downloadTrackingData)
        {
            var requestData = GetRequestData(request);

            var table = _tableClient.GetTableReference("APSTrackingPackageDownloaded");
            // Checking for the table on every call costs a round trip, but lets the first insert
            // succeed against a fresh storage account.
            await table.CreateIfNotExistsAsync();

            // Create the insert operation
            TableOperation operation = TableOperation.Insert(new PackageDownloadTrackingEntity(requestData, downloadTrackingData));

            // Execute the insert operation.
            await table.ExecuteAsync(operation);
        }

        /// <summary>
        /// Track installer download
        /// </summary>
        /// <param name="request"></param>
        /// <param name="trackingData"></param>
        public override async Task Track(HttpRequestMessage request, DownloadTrackingData trackingData)
        {
            var requestData = GetRequestData(request);

            var table = _tableClient.GetTableReference("APSTrackingInstallerDownloaded");
            // Same pattern as the package table: ensure the table exists, then insert one row.
            await table.CreateIfNotExistsAsync();

            // Create the insert operation
            TableOperation operation = TableOperation.Insert(new DownloadTrackingEntity(requestData, trackingData));

            // Execute the insert operation.
            await table.ExecuteAsync(operation);
        }

        /// <summary>
        /// Track installation summary
        /// </summary>
        /// <param name="request"></param>
        /// <param name="trackingData"></param>
        public override async Task Track(HttpRequestMessage request, InstallationSummaryTrackingData trackingData)
        {
            var requestData = GetRequestData(request);

            var table = _tableClient.GetTableReference("APSTrackingInstallationSummary");
            await table.CreateIfNotExistsAsync();

            // Inserts are separate operations awaited in turn, so a failure partway leaves earlier
            // rows stored. An empty list creates the table but inserts nothing.
            foreach (var applicationAction in trackingData.Applications)
            {
                // Create the insert operation
                var operation = TableOperation.Insert(
                    new InstallationSummaryTrackingEntity(requestData, applicationAction, trackingData.Result));

                // Execute the insert operation.
                await table.ExecuteAsync(operation);
            }
        }
    }
}
