/*
 * Builds a command chain that updates one customer's daily-use data for one device. GetWorkflow
 * resolves services and database contexts from a daily-use container and a domain container,
 * building either one when it was not supplied. It links, in order, an exception handler, a start
 * log, a command that adds serialized item instances to service lists, eleven
 * UpdateModifiedDailyUseEntitiesInDatabaseCommand steps (each for one pair of types), and a
 * completion log. The update steps share the customer id, device id and logging context, and each
 * uses the upload timestamp, either directly or inside a filter.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
    using System;
    using Autofac;
    using Commands;
    using Infrastructure;
    using TorvaNia.Workflows.Commands;
    using Stock.Contracts;
    using Stock.Contracts.DailyUse.Services;
    using Stock.DailyUse.Controllers;
    using Stock.DailyUse.Data;
    using Stock.DailyUse.Data.Contexts;
    using Stock.Infrastructure.Contracts.Repositories;
    using Stock.Infrastructure.Contracts.Repositories.DailyUse;

    class UpdateEntitiesWorkflow : Workflow
    {
        private readonly IContainer _dailyUseContainer;
        private readonly IWorkflowFactory _workflowFactory;

        private readonly int _customerId;

        private readonly string _deviceId;
        private readonly DateTimeOffset _downloadDomainNow;
        private readonly DateTimeOffset _uploadDomainNow;

        /// <summary>
        /// Passes null for both containers, so GetWorkflow creates them itself.
        /// </summary>
        public UpdateEntitiesWorkflow(
            IWorkflowFactory workflowFactory,
            int customerId,
            string deviceId,
            DateTimeOffset downloadDomainNow,
            DateTimeOffset uploadDomainNow)
            : this(workflowFactory, customerId, deviceId, downloadDomainNow, uploadDomainNow, null, null)
        {
        }

        /// <summary>
        /// Lets a caller supply the domain container, which is handed to the base Workflow, and the
        /// daily-use container. Either may be null, in which case GetWorkflow builds it.
        /// </summary>
        internal UpdateEntitiesWorkflow(
            IWorkflowFactory workflowFactory,
            int customerId,
            string deviceId,
            DateTimeOffset downloadDomainNow,
            DateTimeOffset uploadDomainNow,
            IContainer domainContainer,
            IContainer dailyUseContainer)
            : base(domainContainer)
        {
            _dailyUseContainer = dailyUseContainer;
            _workflowFactory = workflowFactory;

            _customerId = customerId;
            _deviceId = deviceId;

            _downloadDomainNow = downloadDomainNow;
            _uploadDomainNow = uploadDomainNow;
        }

        public IExecCommand GetWorkflow()
        {
            // Commands are linked in the order of the Add calls below, and FirstCommand at the end
            // returns the head of that chain.
            var successorBuilder = new Eldatix.TorvaNia.Workflows.Commands.CommandPipelineConnectors.CommandSuccessorConnector();

            // When no container was injected, each call builds a new per-lifetime-scope container
            // from the workflow factory.
            var dailyUseContainer = _dailyUseContainer ??
                                    new DailyUseContainerBuilder().CreateContainerPerLifetimeScope(_workflowFactory);

            // This must run before the commands are built. The update commands receive
            // LoggingContext as a constructor argument, which is read at that moment, while the
            // log lambdas read it only when they run.
            SetLogContext("UpdateEntitiesWorkflow", _deviceId, _customerId);

            // Added first, so it precedes every other command in the chain; TraceException is the
            // handler it is given.
            successorBuilder.Add(new OnExceptionCommand(true, TraceException));
            successorBuilder.Add(new LogCommand(() => LoggingContext.Log.DomainUpdateStarted(_customerId, _deviceId)));

            // These services are resolved now, while the chain is being built, not when the
            // command runs.
            successorBuilder.Add(new AddSerializedItemInstancesToServiceListsCommand(
                _customerId,
                _deviceId,
                dailyUseContainer.Resolve<IDeviceRepository>(),
                dailyUseContainer.Resolve<IDailyUseSerializedItemInstanceService>(),
                dailyUseContainer.Resolve<IDailyUseStockLocationService>(),
                dailyUseContainer.Resolve<IItemActionListService>(),
                dailyUseContainer.Resolve<IItemActionService>(),
                dailyUseContainer.Resolve<IItemRepository>(),
                dailyUseContainer.Resolve<IVendorSettingsRepository>()));

            // Container is the domain container given to the base constructor. When it is null, a
            // fresh container is built here.
            var domainContainer = Container ?? DomainContainerBuilder.CreateContainer();

            // User keys use the access control daily-use synchronization context, while the other
            // steps use the stock one. The resolve sits inside a lambda, so it happens only when
            // the command calls it.
            successorBuilder.Add(
                new UpdateModifiedDailyUseEntitiesInDatabaseCommand
                    <AccessControl.UserKey, AccessControl.DailyUse.DailyUseUserKey>(
                        _customerId,
                        _deviceId,
                        () => domainContainer.Resolve<AccessControl.DailyUse.Data.IAccessControlDailyUseSynchronizationDbContext>(),
                        _uploadDomainNow,
                        LoggingContext));

            // Shared factory for the stock steps. Each call resolves from the domain container
            // again, and whether that yields a new instance depends on the container's
            // registration.
            Func<IDbContext> getSynchronizationDbContext =
                () => domainContainer.Resolve<IDailyUseSynchronizationDbContext>();

            // Steps that receive _uploadDomainNow directly hand the time to the command, which
            // applies it itself.
            successorBuilder.Add(
                new UpdateModifiedDailyUseEntitiesInDatabaseCommand<Stock.CodeEntity, Stock.DailyUse.DailyUseCodeEntity>(
                    _customerId,
                    _deviceId,
                    getSynchronizationDbContext,
                    _uploadDomainNow,
                    LoggingContext));

            successorBuilder.Add(
                new UpdateModifiedDailyUseEntitiesInDatabaseCommand<Stock.DailyUse.ItemAction, Stock.DailyUse.DailyUseItemAction>(
                    _customerId,
                    _deviceId,
                    getSynchronizationDbContext,
                    _uploadDomainNow,
                    LoggingContext));

            successorBuilder.Add(
                new UpdateModifiedDailyUseEntitiesInDatabaseCommand<Stock.DailyUse.ItemActionList, Stock.DailyUse.DailyUseItemActionList>(
                    _customerId,
                    _deviceId,
                    getSynchronizationDbContext,
                    _uploadDomainNow,
                    LoggingContext));

            // Here the caller supplies the filter: a row is picked when it was modified strictly
            // after _uploadDomainNow or is flagged PendingSynchronization. With _uploadDomainNow
            // at 10:00, a row modified at 10:05 is picked, as is a pending row modified at 09:55.
            // A row modified at exactly 10:00 and not pending is not picked. Rows are keyed by Id.
            successorBuilder.Add(
                new UpdateModifiedDailyUseEntitiesInDatabaseCommand<Stock.ItemDeviceAssignment, Stock.DailyUse.DailyUseItemDeviceAssignment>(
                    _customerId,
                    _deviceId,
                    getSynchronizationDbContext,
                    x => x.LastModified > _uploadDomainNow || x.PendingSynchronization,
                    x => x.Id,
                    LoggingContext));

            // Uses the same filter and Id key as the device assignment step.
            successorBuilder.Add(
                new UpdateModifiedDailyUseEntitiesInDatabaseCommand<Stock.ItemLocationAssignment, Stock.DailyUse.DailyUseItemLocationAssignment>(
                    _customerId,
                    _deviceId,
                    getSynchronizationDbContext,
                    x => x.LastModified > _uploadDomainNow || x.PendingSynchronization,
                    x => x.Id,
                    LoggingContext));

            successorBuilder.Add(
                new UpdateModifiedDailyUseEntitiesInDatabaseCommand<Stock.SerializedItemInstance, Stock.DailyUse.DailyUseSerializedItemInstance>(
                    _customerId,
                    _deviceId,
                    getSynchronizationDbContext,
                    _uploadDomainNow,
                    LoggingContext));

          successorBuilder.Add(
                new UpdateModifiedDailyUseEntitiesInDatabaseCommand<Stock.StorageModule, Stock.DailyUse.DailyUseStorageModule>(
                    _customerId,
                    _deviceId,
                    getSynchronizationDbContext,
                    _uploadDomainNow,
                    LoggingContext));

            successorBuilder.Add(
                new UpdateModifiedDailyUseEntitiesInDatabaseCommand<Stock.StockLocation, Stock.DailyUse.DailyUseStockLocation>(
                    _customerId,
                    _deviceId,
                    getSynchronizationDbContext,
                    _uploadDomainNow,
                    LoggingContext));

            // Uses the same filter, but quantities are keyed by ItemActionId and paired with
            // ItemAction.
            successorBuilder.Add(
                new UpdateModifiedDailyUseEntitiesInDatabaseCommand<Stock.DailyUse.ItemAction, Stock.DailyUse.ItemActionQuantity>(
                    _customerId,
                    _deviceId,
                    getSynchronizationDbContext,
                    x => x.LastModified > _uploadDomainNow || x.PendingSynchronization,
                    x => x.ItemActionId,
                    LoggingContext));

            // This form takes the key selector, ItemLocationAssignmentId, before the timestamp
            // instead of taking a filter.
            successorBuilder.Add(
                new UpdateModifiedDailyUseEntitiesInDatabaseCommand<Stock.ItemLocationAssignment, Stock.DailyUse.ItemLocationQuantity>(
                    _customerId,
                    _deviceId,
                    getSynchronizationDbContext,
                    quantity => quantity.ItemLocationAssignmentId,
                    _uploadDomainNow,
                    LoggingContext));

            // Added last, so it follows every update step in the chain.
            successorBuilder.Add(new LogCommand(() => LoggingContext.Log.DomainUpdateCompleted(_customerId, _deviceId)));

            // The head of the chain is the OnExceptionCommand added first, returned as an
            // IExecCommand.
            return (IExecCommand)successorBuilder.FirstCommand;
        }
    }
}
