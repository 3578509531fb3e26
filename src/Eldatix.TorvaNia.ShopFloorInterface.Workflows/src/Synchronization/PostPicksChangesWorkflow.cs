/*
 * Builds, for one customer and device, a chain of commands that gathers the picks, pick cost
 * allocations and returned quantities in a time range, prepares them for upload and sends them on,
 * logging counts after each stage. GetWorkflow only assembles the chain and returns its first
 * command, so nothing is read or sent until that command is executed. All steps share one
 * UploadPicksContext: the create-data step fills its storages, later steps read them, and the send
 * step sets UploadResult, which the last log steps read.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Workflows.Commands;
using Eldatix.TorvaNia.Workflows.Commands.CommandPipelineConnectors;
using Eldatix.TorvaNia.Infrastructure.Cloud;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Range = Eldatix.TorvaNia.Domain.Model.Range<System.DateTimeOffset>;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
    /// <summary>
    /// Holds only constructor arguments, and each GetWorkflow call makes a fresh
    /// UploadPicksContext, so separate chains built from one instance do not share upload data.
    /// </summary>
    internal sealed class PostPicksChangesWorkflow : Workflow
    {
        private readonly Func<IDbContext> _dbContextFactory;
        private readonly int _customerId;
        private readonly string _deviceId;
        private readonly string _applicationVersion;
        private readonly Range _timeRange;
        private readonly ISynchronizationHttpClient _client;
        /// <summary>
        /// Invoked once per GetWorkflow call while the chain is being built, not when the send step
        /// runs, so the storage client exists even if an earlier step fails.
        /// </summary>
        private readonly Func<ISynchronizationBlobStorageClient> _storageClientFacotry;

        /// <summary>
        /// Stores the arguments as given with no null or range checks; they are passed on unchanged
        /// to the commands built in GetWorkflow.
        /// </summary>
        public PostPicksChangesWorkflow(
            Func<IDbContext> dbContextFactory,
            int customerId,
            string deviceId,
            string applicationVersion,
            Range timeRange,
            ISynchronizationHttpClient client,
            Func<ISynchronizationBlobStorageClient> storageClientFactory
            )
        {
            _dbContextFactory = dbContextFactory;
            _customerId = customerId;
            _deviceId = deviceId;
            _applicationVersion = applicationVersion;
            _timeRange = timeRange;
            _client = client;
            _storageClientFacotry = storageClientFactory;
        }


        public IExecCommand GetWorkflow()
        {
            CommandSuccessorConnector autoConnector = new CommandSuccessorConnector();

            var context = new UploadPicksContext();
            // Set before any command is added, so it applies before the returned chain starts
            // running.
            SetLogContext("PostPicksChangesWorkflow", _deviceId, _customerId);

            // We want to know if an exception was thrown in the workflow... so logging it here.
            autoConnector.Add(new OnExceptionCommand(true, TraceException));
            // Log arguments are lambdas, so values are read when each log command runs, not here
            // where the context is still empty.
            autoConnector.Add(new LogCommand(() => LoggingContext.Log.PicksUploadStarted(_customerId, _deviceId)));

            // Create Sfi Synchronization Data
            autoConnector.Add(new CreateSfiPicksSynchronizationDataCommand(context, _dbContextFactory, _customerId, _deviceId, _timeRange));
            // Each count enumerates a storage's Get() result when this command runs, so it must
            // stay after the create-data step above that fills those storages.
            autoConnector.Add(new LogCommand(() => LoggingContext.Log.PicksForUploadPrepared(_customerId, _deviceId,
                context.PickStorage.Get().Count(),
                context.PickCostAllocationStorage.Get().Count(),
                context.ReturnedQuantityStorage.Get().Count()
                )));

            // Create Sfi Synchronization Context
            autoConnector.Add(new CreateSfiPicksSynchronizationContextCommand(context));
            autoConnector.Add(new LogCommand(() => LoggingContext.Log.PickDataStoragePrepared(_customerId,_deviceId)));

            // Send Post request to AP and wait for response
            autoConnector.Add(new FinishSfiPicksSynchronizationOnApCommand(context, _client, _deviceId, _applicationVersion, _timeRange, _storageClientFacotry()));
            // The logged total is successful plus failed plus skipped, so the failed count appears
            // only inside it; for example 7 successful, 1 failed and 2 skipped log 7, 2 and 10.
            // UploadResult is set by the send step, so this must follow it.
            autoConnector.Add(new LogCommand(() => LoggingContext.Log.PicksSynchronized(_customerId,_deviceId,
                context.UploadResult.PicksUploadResult.SuccessfullCount,
                context.UploadResult.PicksUploadResult.SkippedCount,
                context.UploadResult.PicksUploadResult.SuccessfullCount
                + context.UploadResult.PicksUploadResult.FailedCount
                + context.UploadResult.PicksUploadResult.SkippedCount)));
            // Same counting rule as the picks line above, applied to the cost allocation upload
            // result.
            autoConnector.Add(new LogCommand(() => LoggingContext.Log.PickCostAllocationsSynchronized(_customerId,_deviceId,
                context.UploadResult.PickCostAllocationsUploadResult.SuccessfullCount,
                context.UploadResult.PickCostAllocationsUploadResult.SkippedCount,
                context.UploadResult.PickCostAllocationsUploadResult.SuccessfullCount
                + context.UploadResult.PickCostAllocationsUploadResult.FailedCount
                + context.UploadResult.PickCostAllocationsUploadResult.SkippedCount)));
            // Same counting rule again for returned quantities; it is the last command, so it runs
            // only once all earlier steps have passed.
            autoConnector.Add(new LogCommand(() => LoggingContext.Log.ReturnedQuantitiesSynchronized(_customerId,_deviceId,
                context.UploadResult.ReturnedQuantitiesUploadResult.SuccessfullCount,
                context.UploadResult.ReturnedQuantitiesUploadResult.SkippedCount,
                context.UploadResult.ReturnedQuantitiesUploadResult.SuccessfullCount
                + context.UploadResult.ReturnedQuantitiesUploadResult.FailedCount
                + context.UploadResult.ReturnedQuantitiesUploadResult.SkippedCount)));

            // The cast throws InvalidCastException if the first added command does not implement
            // IExecCommand; running the result starts at the exception-handling command.
            return (IExecCommand)autoConnector.FirstCommand;
        }
    }
}
