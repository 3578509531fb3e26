/*
 * Builds a single-pass command chain that fetches item images and entity thumbnails for a time
 * range and stores them. A request command gets the shared context and the time range. Later steps
 * read the blob id from that context, download and consume the image data, delete the blob, then
 * write thumbnails and item images to the daily-use synchronization database. Log steps are placed
 * between them. The chain's first command returns an empty RecursiveWorkflowResult, so no
 * follow-up chain is produced.
 */
using Autofac;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Workflows;
using Eldatix.TorvaNia.Workflows.Commands;
using Eldatix.TorvaNia.Workflows.Commands.CommandPipelineConnectors;
using Eldatix.TorvaNia.Infrastructure.Orchestration;
using System;
using CommonConsumeImagesDataCommand = Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands.ConsumeImagesDataCommand;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
    class DownloadImagesWorkflow : Workflow
    {
        private readonly ISynchronizationHttpClient _client;
        private readonly Range<DateTimeOffset> _timeRange;
        private readonly int _customerId;
        private readonly string _deviceId;
        private readonly string _applicationVersion;
        /// <summary>
        /// Passes a null container, so GetWorkflow falls back to building its own domain container.
        /// </summary>
        public DownloadImagesWorkflow(ISynchronizationHttpClient client,
            Range<DateTimeOffset> timeRange, int customerId, string deviceId, string applicationVersion)
            : this(client, timeRange, customerId, deviceId, applicationVersion, null)
        {
        }

        internal DownloadImagesWorkflow(ISynchronizationHttpClient client,
            Range<DateTimeOffset> timeRange, int customerId, string deviceId,
            string applicationVersion, IContainer container)
        : base(container)
        {
            _client = client;
            _timeRange = timeRange;
            _customerId = customerId;
            _deviceId = deviceId;
            _applicationVersion = applicationVersion;
        }

        public IExecResultCommand<RecursiveWorkflowResult> GetWorkflow()
        {
            var commandBuilder = new CommandSuccessorConnector();

            // One context per built chain. The commands share it, so values they need are passed
            // as lambdas that read it when each step runs.
            var context = new DownloadImagesContext();

            var container = Container ?? DomainContainerBuilder.CreateContainer();

            SetLogContext("DownloadImagesWorkflow", _deviceId, _customerId);

            // Added first so that FirstCommand can be cast to a result command on return; it
            // always gives a new, empty result.
            commandBuilder.Add(new ResultCommand<RecursiveWorkflowResult>(() => new ()));

            // Registers TraceException as the chain's exception handler, right after the result
            // command.
            commandBuilder.Add(new OnExceptionCommand(true, TraceException));

            commandBuilder.Add(new LogCommand(() => LoggingContext.Log.ImagesDownloadStarted(_customerId, _deviceId)));

            commandBuilder.Add(new LogCommand(() => LoggingContext.Log.ImagesRequestedFromTimeRange(_customerId, _deviceId, 
                _timeRange.From, _timeRange.To)));

            commandBuilder.Add(new RequestImagesDataCommand(context, _client,
                _applicationVersion, _timeRange));

            commandBuilder.Add(new LogCommand(() => LoggingContext.Log.ImagessDataPrepared(_customerId, _deviceId, context.ImagesBlobId)));

            // The data length is written back through the setter and read by the log step that
            // follows.
            commandBuilder.Add(new CommonConsumeImagesDataCommand(context, _customerId, _deviceId,
                _client, () => context.ImagesBlobId, len => context.ImagesDataLength = len));

            commandBuilder.Add(new LogCommand(() => LoggingContext.Log.EntityThumbnailsDataDownloaded(_customerId, _deviceId,
                context.ImagesDataLength)));

            // The blob is deleted after consuming and before storing, so the store steps use the
            // thumbnail and image lists already held in the context.
            commandBuilder.Add(new DeleteSynchronizationDataCommand(
                () => context.ImagesBlobId, _client));

            commandBuilder.Add(new LogCommand(() => 
                LoggingContext.Log.ImagesDataDeleted(_customerId, _deviceId, context.ImagesBlobId)));

            // Thumbnails are stored before item images, both with UpdateStrategy.Changed. Each
            // store step resolves its database context through its own lambda.
            commandBuilder.Add(new StoreEntitiesToDatabaseCommand<EntityThumbnail>(
                () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                () => context.EntityThumbnails, LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed));

            // Counts come from the lists the store step has just written.
            commandBuilder.Add(new LogCommand(() => LoggingContext.Log.EntityThumbnailsSynchronized(
                _customerId, _deviceId, context.EntityThumbnails.Count)));

            commandBuilder.Add(new StoreEntitiesToDatabaseCommand<ItemImage>(
                () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                () => context.ItemImages, LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed));

            commandBuilder.Add(new LogCommand(() => LoggingContext.Log.ItemImagesSynchronized(_customerId, _deviceId,
                context.ItemImages.Count)));

            commandBuilder.Add(new LogCommand(() => LoggingContext.Log.ImagesImportCompleted(_customerId, _deviceId)));

            return (IExecResultCommand<RecursiveWorkflowResult>)commandBuilder.FirstCommand;
        }
    }
}
