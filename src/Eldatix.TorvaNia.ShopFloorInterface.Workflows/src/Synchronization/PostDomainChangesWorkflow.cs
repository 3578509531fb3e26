/*
 * Builds, without running, a chain of commands that uploads one device's shop-floor domain changes
 * for a time range and yields a portal timestamp as the chain's result. GetWorkflow creates one
 * UploadDomainContext that every step shares and uses the injected container or builds a new one.
 * It then adds the steps in order: the result reader, an exception handler, a start log, a nested
 * picks upload, creation of synchronization data and context, the finish call with the client, and
 * a log of per-entity counts. The result reader and the count log both read context.UploadResult,
 * so it must be filled before they are evaluated.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.Cloud;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Workflows.Commands;
using Eldatix.TorvaNia.Workflows.Commands.CommandPipelineConnectors;
using Autofac;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
    internal class PostDomainChangesWorkflow : Workflow
    {
        readonly int _customerId;
        readonly string _deviceId;
        readonly string _applicationVersion;
        readonly ISynchronizationHttpClient _client;
        /// <summary>
        /// The same range is passed unchanged to the nested picks workflow, the data command and
        /// the finish command, so it bounds all three.
        /// </summary>
        readonly Range<DateTimeOffset> _timeRange;

        /// <summary>
        /// Chains with a null container, so GetWorkflow falls back to
        /// DomainContainerBuilder.CreateContainer().
        /// </summary>
        public PostDomainChangesWorkflow(
            int customerId,
            string deviceId,
            string applicationVersion,
            ISynchronizationHttpClient client,
            Range<DateTimeOffset> timeRange
        ) : this(customerId, deviceId, applicationVersion, client, timeRange, null)
        {
        }

        /// <summary>
        /// A non-null container is used by GetWorkflow for every Resolve call instead of building a
        /// fresh one.
        /// </summary>
        public PostDomainChangesWorkflow(
            int customerId,
            string deviceId,
            string applicationVersion,
            ISynchronizationHttpClient client,
            Range<DateTimeOffset> timeRange,
            IContainer container
        ) : base(container)
        {
            _customerId = customerId;
            _deviceId = deviceId;
            _applicationVersion = applicationVersion;
            _client = client;
            _timeRange = timeRange;
        }

        /// <summary>
        /// Each call creates a new context and, when no container was injected, a new container, so
        /// two chains built from one instance share no upload state.
        /// </summary>
        public IExecResultCommand<DateTimeOffset?> GetWorkflow()
        {
            var context = new UploadDomainContext();
            var container = Container ?? DomainContainerBuilder.CreateContainer();

            var commands = new CommandSuccessorConnector();

            SetLogContext("PostDomainChangesWorkflow", _deviceId, _customerId);

            // The lambda runs only when this command produces its result, not now, so it sees
            // whatever later steps stored in context. The cast gives both branches the same
            // nullable type. A value of 1500 in AdminPortalNowTicks becomes 1.5 seconds past the
            // Unix epoch at offset zero; without it, AdminPortalNow is returned as is and may be
            // null.
            commands.Add(new ResultCommand<DateTimeOffset?>(() =>
                context.UploadResult.AdminPortalNowTicks.HasValue
                    ? (DateTimeOffset?)DateTimeOffset.FromUnixTimeMilliseconds(context.UploadResult.AdminPortalNowTicks.Value)
                    : context.UploadResult.AdminPortalNow
            ));

            // TraceException is the handler, and rethrow is set so the failure is passed on.
            commands.Add(new OnExceptionCommand(rethrow: true,
                onException: TraceException));

            commands.Add(new LogCommand(() =>
                LoggingContext.Log.UploadStartedForDevice(_customerId, _deviceId)));

            // The nested picks workflow is built and executed only when this step runs, with t
            // handed through. Its db context and blob client arrive as factories, so they are
            // resolved from the container at that moment rather than while the chain is built.
            commands.Add(new ExecuteActionCommand(t =>
                new PostPicksChangesWorkflow(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    _customerId,
                    _deviceId,
                    _applicationVersion,
                    _timeRange,
                    _client,
                    () => container.Resolve<ISynchronizationBlobStorageClient>()
                    )
                    .GetWorkflow()
                    .Execute(t)
                    ));

            // Both db contexts here are resolved immediately, while the chain is being assembled,
            // unlike the factories passed to the picks workflow above.
            commands.Add(new CreateSfiSynchronizationDataCommand(
                context,
                container.Resolve<IDailyUseSynchronizationDbContext>(),
                container.Resolve<AccessControl.DailyUse.Data.IAccessControlDailyUseSynchronizationDbContext>(),
                _customerId,
                _deviceId,
                _timeRange
                ));

            // Reads only the shared context, so it depends on the data command before it having
            // populated that context.
            commands.Add(new CreateSfiSynchronizationContextCommand(context));
            // The blob storage client is resolved eagerly here as well.
            commands.Add(new FinishSfiSynchronizationOnApCommand(context, _client, _deviceId, _applicationVersion,
                _timeRange , container.Resolve<ISynchronizationBlobStorageClient>()));

            // Each entity logs the successful count and a total formed as successful plus failed;
            // 8 successes and 2 failures log 8 of 10.
            commands.Add(new LogCommand(() =>
            {
                var result = context.UploadResult;

                LoggingContext.Log.DailyUseStorageModulesSynchronized(
                    _customerId,
                    _deviceId,
                    result.StorageModulesUploadResult.SuccessfullCount,
                    result.StorageModulesUploadResult.SuccessfullCount + result.StorageModulesUploadResult.FailedCount
                );

                LoggingContext.Log.DailyUseStockLocationsSynchronized(
                    _customerId,
                    _deviceId,
                    result.StockLocationsUploadResult.SuccessfullCount,
                    result.StockLocationsUploadResult.SuccessfullCount + result.StockLocationsUploadResult.FailedCount
                );

                LoggingContext.Log.DailyUseItemDeviceAssignmentsSynchronized(
                    _customerId,
                    _deviceId,
                    result.ItemDeviceAssignmentUploadResult.SuccessfullCount,
                    result.ItemDeviceAssignmentUploadResult.SuccessfullCount + result.ItemDeviceAssignmentUploadResult.FailedCount
                );

                LoggingContext.Log.DailyUseItemLocationAssignmentdSynchronized(
                    _customerId,
                    _deviceId,
                    result.ItemLocationAssignmentUploadResult.SuccessfullCount,
                    result.ItemLocationAssignmentUploadResult.SuccessfullCount + result.ItemLocationAssignmentUploadResult.FailedCount
                );

                LoggingContext.Log.QuantitiesSynchronized(
                    _customerId,
                    _deviceId,
                    result.ItemLocationQuantitiesUploadResult.SuccessfullCount,
                    result.ItemLocationQuantitiesUploadResult.SuccessfullCount + result.ItemLocationQuantitiesUploadResult.FailedCount
                );

                LoggingContext.Log.DailyUseItemActionListsSynchronized(
                    _customerId,
                    _deviceId,
                    result.ItemActionListsUploadResult.SuccessfullCount,
                    result.ItemActionListsUploadResult.SuccessfullCount + result.ItemActionListsUploadResult.FailedCount
                );

                LoggingContext.Log.DailyUseItemActionsSynchronized(
                    _customerId,
                    _deviceId,
                    result.ItemActionUploadResult.SuccessfullCount,
                    result.ItemActionUploadResult.SuccessfullCount + result.ItemActionUploadResult.FailedCount
                );

                LoggingContext.Log.ItemActionQuantitiesSynchronized(
                    _customerId,
                    _deviceId,
                    result.ProcessedQuantitiesUploadResult.SuccessfullCount,
                    result.ProcessedQuantitiesUploadResult.SuccessfullCount + result.ProcessedQuantitiesUploadResult.FailedCount
                );

                LoggingContext.Log.DailyUseSerializedItemInstancesSynchronized(
                    _customerId,
                    _deviceId,
                    result.SerializedItemInstanceUploadResult.SuccessfullCount,
                    result.SerializedItemInstanceUploadResult.SuccessfullCount + result.SerializedItemInstanceUploadResult.FailedCount
                );

                LoggingContext.Log.DailyUseSerializedItemInstanceCommentsSynchronized(
                    _customerId,
                    _deviceId,
                    result.SerializedItemInstanceCommentUploadResult.SuccessfullCount,
                    result.SerializedItemInstanceCommentUploadResult.SuccessfullCount + result.SerializedItemInstanceCommentUploadResult.FailedCount
                );

                LoggingContext.Log.DailyUseCodeEntitiesSynchronized(
                    _customerId,
                    _deviceId,
                    result.CodeEntitiesUploadResult.SuccessfullCount,
                    result.CodeEntitiesUploadResult.SuccessfullCount + result.CodeEntitiesUploadResult.FailedCount
                );

                LoggingContext.Log.DailyUseUserKeysSynchronized(
                    _customerId,
                    _deviceId,
                    result.UserKeysUploadResult.SuccessfullCount,
                    result.UserKeysUploadResult.SuccessfullCount + result.UserKeysUploadResult.FailedCount
                );

                LoggingContext.Log.UserViewsSynchronized(
                    _customerId,
                    _deviceId,
                    result.UserViewUploadResult.SuccessfullCount,
                    result.UserViewUploadResult.SuccessfullCount + result.UserViewUploadResult.FailedCount
                );
            }));

            // The cast assumes the head of the chain is the ResultCommand added first. Putting a
            // command of another type at the front would make this cast throw at run time.
            return (IExecResultCommand<DateTimeOffset?>)commands.FirstCommand;
        }
    }
}
