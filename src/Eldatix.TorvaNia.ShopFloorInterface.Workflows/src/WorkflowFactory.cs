/*
 * Implements IWorkflowFactory by constructing a specific workflow object and returning the command
 * from its GetWorkflow. For entity, thumbnail and matching-item downloads it chooses between a
 * ranged workflow and a full workflow. The ranged one is chosen only when a real start time is
 * known; entity and thumbnail downloads also require that the run is not an initial
 * synchronization. The synchronization HTTP client and the stock OData client come from the
 * container and are shared by every workflow built here. The update, demo-to-live and
 * delete-customer workflows receive this factory itself.
 */
using System;
using System.Collections.Immutable;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Events.Client;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Cloud;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Clients;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Synchronization;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows
{
    public class WorkflowFactory : IWorkflowFactory
    {
        private readonly IStockODataClient _stockClient;
        private readonly ISynchronizationHttpClient _client;

        public WorkflowFactory(IStockODataClient stockClient, ISynchronizationHttpClient client)
        {
            _stockClient = stockClient;
            _client = client;
        }

        /// <summary>
        /// With from equal to DateTimeOffset.MinValue, meaning no start time is known, the full
        /// domain workflow runs even when initialSynchronization is false. An initial
        /// synchronization with any from also takes the full path, and the flag is passed on to it.
        /// On the full path, from and to are not used.
        /// </summary>
        public IExecResultCommand<DownloadEntitiesInfo> GetDownloadEntitiesWorkflow(int customerId, string deviceId, string applicationVersion, DateTimeOffset from, DateTimeOffset to, bool initialSynchronization)
        {
            if (!initialSynchronization && from > DateTimeOffset.MinValue)
                return new DownloadEntitiesWorkflow(customerId,
                    deviceId,
                    applicationVersion,
                    _client,
                    new Range<DateTimeOffset> {From = from, To = to})
                        .GetWorkflow();

            return new DownloadFullDomainWorkflow(customerId, deviceId, applicationVersion, _client, initialSynchronization).GetWorkflow();
        }

        /// <summary>
        /// No choice is made here: the pick-list download is always ranged. The context factory is
        /// passed through so the workflow can create its own DbContext instances.
        /// </summary>
        public IExecCommand GetDownloadPickListsWorkflow(int customerId, string deviceId, string applicationVersion, Func<IDbContext> dbContextFactory, DateTimeOffset from, DateTimeOffset to)
        {
            return new DownloadPickListsWorkflow(dbContextFactory,
                new Range<DateTimeOffset> { From = from, To = to },
                customerId,
                deviceId,
                applicationVersion,
                 _client)
                .GetWorkflow();
        }

        /// <summary>
        /// This uses the same selection rule as the entity download: ranged only when the run is
        /// not initial and from is later than MinValue.
        /// </summary>
        public IExecResultCommand<RecursiveWorkflowResult> GetDownloadThumbnailsWorkflow(
            int customerId,
            string deviceId,
            string applicationVersion,
            DateTimeOffset from,
            DateTimeOffset to,
            bool initialSynchronization)
        {
            if (!initialSynchronization && from > DateTimeOffset.MinValue)
                return new DownloadImagesWorkflow(_client, new Range<DateTimeOffset> { From = from, To = to }, customerId, deviceId, applicationVersion).GetWorkflow();

            return new DownloadFullDomainImagesWorkflow(_client, customerId, deviceId, applicationVersion, initialSynchronization).GetWorkflow();
        }

        /// <summary>
        /// This takes no initialSynchronization flag, so from alone decides. Any value later than
        /// MinValue gives the ranged workflow, even for a device's first synchronization.
        /// </summary>
        public IExecResultCommand<RecursiveWorkflowResult> GetDownloadMatchingItemsWorkflow(int customerId, string deviceId, string applicationVersion, DateTimeOffset from, DateTimeOffset to)
        {
            if (from > DateTimeOffset.MinValue)
                return new DownloadMatchingItemsWorkflow(_client, new Range<DateTimeOffset> { From = from, To = to }, customerId, deviceId, applicationVersion).GetWorkflow();

            return new DownloadFullMatchingItemsWorkflow(_client, customerId, deviceId, applicationVersion).GetWorkflow();
        }

        /// <summary>
        /// The policies download takes no time range.
        /// </summary>
        public IExecCommand GetDownloadPoliciesWorkflow(int customerId, string deviceId, string applicationVersion)
            => new DownloadPoliciesWorkflow(_client, customerId, deviceId, applicationVersion).GetWorkflow();

        /// <summary>
        /// Unlike the other workflows, this one does not use the shared synchronization client. It
        /// gets a new EventsClientFactory on every call.
        /// </summary>
        public IExecCommand GetPostEventsWorkflow(int customerId, string deviceId) => new PostEventsWorkflow(customerId, deviceId, new EventsClientFactory()).GetWorkflow();

        public IExecResultCommand<DateTimeOffset?> GetPostDomainWorkflow(int customerId, string deviceId, string applicationVersion, DateTimeOffset from, DateTimeOffset to) =>
            new PostDomainChangesWorkflow(
                customerId,
                deviceId,
                applicationVersion,
                _client,
                new Range<DateTimeOffset> { From = from, To = to }).GetWorkflow();

        /// <summary>
        /// This is the only workflow given the stock OData client. Note that it receives an admin
        /// portal version where the others receive the application version.
        /// </summary>
        public IExecCommand GetPostDeviceInformationWorkflow(int customerId, string deviceId, string adminPortalVersion, LastSynchronizedInfo syncInfo, Stock.Device device)
            => new PostDeviceInformationWorkflow(device, _stockClient, customerId, deviceId, adminPortalVersion, syncInfo).GetWorkflow();

        /// <summary>
        /// This workflow gets only the device id: no customer, version or client from this factory.
        /// </summary>
        public IExecResultCommand<LastSynchronizedInfo> GetLastSynchronizedTimeWorkflow(string deviceId) => new LastSynchronizedWorkflow(deviceId).GetWorkflow();

        /// <summary>
        /// The factory passes itself along with the separate download and upload timestamps.
        /// </summary>
        public IExecCommand GetUpdateDomainWorkflow(int customerId, string deviceId, DateTimeOffset downloadDomainNow, DateTimeOffset uploadDomainNow)
            => new UpdateEntitiesWorkflow(this, customerId, deviceId, downloadDomainNow, uploadDomainNow).GetWorkflow();

        /// <summary>
        /// The storage client is passed as a factory, so the workflow creates the blob storage
        /// client itself instead of receiving a shared instance.
        /// </summary>
        public IExecCommand GetPostPicksWorkflow(Func<IDbContext> dbContextFactory, int customerId, string deviceId, string applicationVersion, DateTimeOffset from, DateTimeOffset to, Func<ISynchronizationBlobStorageClient> storageClientFactory)
            => new PostPicksChangesWorkflow(
                dbContextFactory,
                customerId,
                deviceId,
                applicationVersion,
                new Range<DateTimeOffset> { From = from, To = to },
                _client,
                storageClientFactory).GetWorkflow();

        /// <summary>
        /// The transition type is forwarded unchanged, together with this factory, the customer and
        /// the user name.
        /// </summary>
        public IExecCommand GetDemoToLiveTransitionWorkflow(int customerId, string userName, int transitionType)
            => new DemoConversion.DemoToLiveTransitionWorkflow(this, customerId, userName, transitionType).GetWorkflow();

        public IExecCommand GetDeleteCustomerWorkflow(int customerId, string userName, int transitionType)
            => new DeleteCustomer.DeleteCustomerWorkflow(this, customerId).GetWorkflow();
    }
}
