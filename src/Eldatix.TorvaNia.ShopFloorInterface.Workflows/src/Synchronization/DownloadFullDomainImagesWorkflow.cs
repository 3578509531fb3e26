/*
 * Downloads full domain images from the synchronization server one page at a time and stores the
 * entity thumbnails and item images in the daily-use database. Each page is a chain of commands
 * that share one DownloadFullDomainImagesContext: a request command fills in the blob id and the
 * remaining synchronization ids, then later commands download the blob, delete it on the server,
 * store both entity sets and log progress. The chain's first command builds the next page's
 * workflow when synchronization ids remain, so the caller keeps running the returned results until
 * none is left.
 */
using Autofac;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Synchronization;
using Eldatix.TorvaNia.Workflows;
using Eldatix.TorvaNia.Workflows.Commands;
using System;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
    internal class DownloadFullDomainImagesWorkflow : Workflow
    {
        private readonly ISynchronizationHttpClient _client;
        private readonly int _customerId;
        private readonly string _deviceId;
        private readonly string _applicationVersion;
        private readonly bool _initialSynchronization;

        /// <summary>
        /// Passes a null container, so the page chain falls back to a container built by
        /// DomainContainerBuilder.
        /// </summary>
        public DownloadFullDomainImagesWorkflow(ISynchronizationHttpClient client, int customerId, string deviceId, string applicationVersion, bool initialSynchronization)
            : this(client, customerId, deviceId, applicationVersion, initialSynchronization, null)
        {
            // Nothing required
        }

        internal DownloadFullDomainImagesWorkflow(ISynchronizationHttpClient client, int customerId, string deviceId, string applicationVersion, bool initialSynchronization, IContainer container) : base(container)
        {
            this._client = client;
            this._customerId = customerId;
            this._deviceId = deviceId;
            this._applicationVersion = applicationVersion;
            this._initialSynchronization = initialSynchronization;
        }

        public IExecResultCommand<RecursiveWorkflowResult> GetWorkflow()
        {
            // Only the first page's context sets FirstPage, which gates the start-of-download log
            // entries.
            var context = new DownloadFullDomainImagesContext()
            {
                FirstPage = true
            };

            return GetWorkflow(context);
        }

        private IExecResultCommand<RecursiveWorkflowResult> GetWorkflow(DownloadFullDomainImagesContext context)
        {
            var builder = new Eldatix.TorvaNia.Workflows.Commands.CommandPipelineConnectors.CommandSuccessorConnector();

            // Resolved once per page and captured by the store commands below.
            var container = Container ?? DomainContainerBuilder.CreateContainer();

            SetLogContext("DownloadImagesWorkflow", _deviceId, _customerId);

            // Add independent commands
            builder.Add(new ResultCommand<RecursiveWorkflowResult>(() =>
            {
                // The lambda reads the shared context when it is invoked, so it sees whatever ids
                // the request command has stored there by then.
                if (context.SynchronizationIds != null && context.SynchronizationIds.Length > 0)
                {
                    // The new context leaves FirstPage at its default false, so later pages skip
                    // the start logs. It carries only the remaining ids and the page count
                    // forward.
                    return new RecursiveWorkflowResult(GetWorkflow(new DownloadFullDomainImagesContext { SynchronizationIds = context.SynchronizationIds, SynchronizationPagesCount = context.SynchronizationPagesCount }));
                }

                return new RecursiveWorkflowResult();
            }));

            builder.Add(new OnExceptionCommand(true, TraceException));

            if (context.FirstPage)
            {
                builder.Add(new LogCommand(() => { LoggingContext.Log.ImagesDownloadStarted(_customerId, _deviceId); }));

                builder.Add(new LogCommand(() => { LoggingContext.FullImagesRequested(_customerId, _deviceId); }));
            }

            // Add synchronization commands
            builder.Add(new RequestFullDomainImagesDataCommand(context, _client, _applicationVersion, _initialSynchronization));

            // Pages done equals total minus ids still pending, for example 5 pages with 3 ids left
            // logs 2 of 5.
            builder.Add(new LogCommand(() => { LoggingContext.LogSynchronizationPageProgress(_customerId, _deviceId, context.SynchronizationPagesCount - context.SynchronizationIds.Length, context.SynchronizationPagesCount); }));

            builder.Add(new LogCommand(() => { LoggingContext.Log.ImagessDataPrepared(_customerId, _deviceId, context.ImagesBlobId); }));

            // Receives a getter for the blob id and a setter for the length because both are only
            // known once the earlier commands have run.
            builder.Add(new ConsumeImagesDataCommand(context, _customerId, _deviceId, _client, () => context.ImagesBlobId, len => context.ImagesDataLength = len));

            builder.Add(new LogCommand(() => { LoggingContext.Log.EntityThumbnailsDataDownloaded(_customerId, _deviceId, context.ImagesDataLength); }));

            builder.Add(new DeleteSynchronizationDataCommand(() => context.ImagesBlobId, _client));

            builder.Add(new LogCommand(() => { LoggingContext.Log.ImagesDataDeleted(_customerId, _deviceId, context.ImagesBlobId); }));

            // The factory lambda resolves the database context only when the command asks for it.
            // Only changed entities are written.
            builder.Add(new StoreEntitiesToDatabaseCommand<EntityThumbnail>(() => container.Resolve<IDailyUseSynchronizationDbContext>(), () => context.EntityThumbnails, LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed));

            builder.Add(new LogCommand(() => { if (context.EntityThumbnails.Count > 0) LoggingContext.Log.EntityThumbnailsSynchronized(_customerId, _deviceId, context.EntityThumbnails.Count); }));

            builder.Add(new StoreEntitiesToDatabaseCommand<ItemImage>(() => container.Resolve<IDailyUseSynchronizationDbContext>(), () => context.ItemImages, LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed));

            builder.Add(new LogCommand(() => { if (context.ItemImages.Count > 0) LoggingContext.Log.ItemImagesSynchronized(_customerId, _deviceId, context.ItemImages.Count); }));

            // An empty id array means this was the last page, so completion is logged only once.
            builder.Add(new LogCommand(() => { if (context.SynchronizationIds.Length == 0) LoggingContext.Log.ImagesImportCompleted(_customerId, _deviceId); }));

            return (IExecResultCommand<RecursiveWorkflowResult>)builder.FirstCommand;
        }
    }

}
