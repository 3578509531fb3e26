/*
 * Builds a command pipeline that requests a device's synchronization data through
 * ISynchronizationHttpClient, downloads it into one shared SynchronizationContext, runs a delete
 * command for that synchronization id, and then writes each entity set into the access-control and
 * stock databases in a fixed order. GetWorkflow returns the pipeline's first command, a result
 * command that turns the context's current device and structure-changed flag into a
 * DownloadEntitiesInfo. All of the download work sits in one action command whose steps run one
 * after another with the same cancellation token. Each step reads its collection from the context
 * through a lambda and resolves its database context from the container only when it needs it.
 * When the download yields neither devices nor a current device, only the steps up to the stock
 * settings run.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
    using System.Linq;
    using System.Threading;

    using Autofac;

    using AccessControl;
    using AccessControl.DailyUse.Client;
    using Accesscontrol = AccessControl;
    using Domain.Model;
    using Domain.Model.AccessControl;
    using ShopFloorInterface.Workflows.Synchronization.Commands;
    using ShopFloorInterface.Workflows.Synchronization.Contexts;
    using Stock.Contracts.DailyUse;
    using Stock.DailyUse.Data.Contexts;
    using Stock.DailyUse.Client;
    using Stock.Infrastructure.Contracts.Repositories.DailyUse;
    using Stock.Lookups;

    using Eldatix.TorvaNia.Workflows;
    using Eldatix.TorvaNia.Workflows.Commands;
    using Eldatix.TorvaNia.Workflows.Commands.CommandPipelineConnectors;

    /// <summary>
    /// Download entities workflow implementation.
    /// </summary>
    internal class DownloadEntitiesWorkflow : Workflow
    {
        /// <summary>
        /// Customer id, forwarded unchanged to both device lookups and to every store and delete
        /// command and log call, always together with _deviceId.
        /// </summary>
        private readonly int _customerId;

        /// <summary>
        /// Device id. It goes to the request command and the nested pick-list workflow, and
        /// GetWorkflow also passes it to SetLogContext.
        /// </summary>
        private readonly string _deviceId;

        /// <summary>
        /// Application version. It is only forwarded, to RequestSynchronizationDataCommand and to
        /// DownloadPickListsWorkflow; nothing else in this class reads it.
        /// </summary>
        private readonly string _applicationVersion;

        /// <summary>
        /// One client shared by the request, consume and delete commands and by the nested
        /// pick-list workflow, so all service calls of a run go through this same instance.
        /// </summary>
        private readonly ISynchronizationHttpClient _client;

        /// <summary>
        /// Time range handed to the request command and to the pick-list workflow; its From and To
        /// are also logged just before the request is sent.
        /// </summary>
        private readonly Range<System.DateTimeOffset> _timeRange;

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadEntitiesWorkflow"/> class.
        /// </summary>
        /// <param name="customerId">
        /// The unique identifier of cuustomer a shop floor device belongs to.
        /// </param>
        /// <param name="deviceId">
        /// The unique identifier of shop floor device to synchronize data for.
        /// </param>
        /// <param name="client">
        /// An object used to communicate with application platform synchronization service.
        /// </param>
        /// <param name="timeRange">
        /// The time range to select synchronization data from.  
        /// </param>
        public DownloadEntitiesWorkflow(
            int customerId,
            string deviceId,
            string applicationVersion,
            ISynchronizationHttpClient client,
            Range<System.DateTimeOffset> timeRange)
            : this(customerId, deviceId, applicationVersion, client, timeRange, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadEntitiesWorkflow"/> class.
        /// </summary>
        /// <param name="customerId">
        /// The unique identifier of cuustomer a shop floor device belongs to.
        /// </param>
        /// <param name="deviceId">
        /// The unique identifier of shop floor device to synchronize data for.
        /// </param>
        /// <param name="client">
        /// An object used to communicate with application platform synchronization service.
        /// </param>
        /// <param name="timeRange">
        /// The time range to select synchronization data from.  
        /// </param>
        /// <param name="container">
        /// Root dependency injection container.
        /// </param>
        internal DownloadEntitiesWorkflow(
            int customerId,
            string deviceId,
            string applicationVersion,
            ISynchronizationHttpClient client,
            Range<System.DateTimeOffset> timeRange,
            IContainer container)
            : base(container)
        {
            // Values are stored as given, without checks. The public constructor reaches the base
            // constructor with a null container, and GetWorkflow builds one through
            // DomainContainerBuilder whenever the base Container is null.
            _customerId = customerId;
            _deviceId = deviceId;
            _applicationVersion = applicationVersion;
            _client = client;
            _timeRange = timeRange;
        }

        /// <summary>
        /// Each call builds a new pipeline and a new SynchronizationContext, so every returned
        /// command chain has its own state and shares only the readonly fields of this instance.
        /// The download steps sit inside a lambda, so none of them runs here; they run only when
        /// the pipeline executes the action command.
        /// </summary>
        public IExecResultCommand<DownloadEntitiesInfo> GetWorkflow()
        {
            // Commands are added in three steps below: the result command, the exception command,
            // then the action that holds every download step. The cast in the return statement
            // depends on the result command being added first.
            var pipeline = new CommandSuccessorConnector();
            // Runs once per GetWorkflow call, before the container is chosen or any command is
            // built. The steps below then log through LoggingContext, always passing the same
            // customer and device ids.
            SetLogContext("DownloadEntitiesWorkflow", _deviceId, _customerId);

            // If dependency injection container was not provided in constructor, create is it.
            var container = Container ?? DomainContainerBuilder.CreateContainer();

            // Create a shared context that will be available to each command
            // at the time of execution, when all required data would be available.
            var context = new SynchronizationContext();

            // The lambda captures context, so CurrentDevice and DeviceStructureChanged are read
            // when the result command invokes it, not when it is built. If it runs after the
            // action, it sees the flag set by the storage-device callback and whatever the final
            // device lookup left in the context.
            pipeline.Add(new ResultCommand<DownloadEntitiesInfo>(() => new DownloadEntitiesInfo(context.CurrentDevice, context.DeviceStructureChanged)));

            // The base class's TraceException method is handed to OnExceptionCommand. The steps in
            // the action have no try blocks of their own, so an exception from any step skips
            // every step after it in the block.
            pipeline.Add(new OnExceptionCommand(true, TraceException));

            // Follow synchronization logic - first, extract domain tables.
            pipeline.Add(new ExecuteActionCommand(token =>
            {
                // Send traces to AI
                LoggingContext.Log.DownloadStartedForDevice(_customerId, _deviceId);

                // Make it possibe to obtain Ap device object by resolving SynchronizationContext.ApDevice after execution of this command.
                new GetCurrentDeviceCommand(
                    context, 
                    container.Resolve<Stock.DailyUse.Data.Contexts.IDailyUseSynchronizationDbContext>(),
                    _customerId,
                    _deviceId).Execute(token);

                // Logs the requested From and To before the request is sent, so the range is
                // recorded even if the request throws.
                LoggingContext.Log.SynchronizationRequestedFromTimeRange(_customerId, _deviceId, _timeRange.From, _timeRange.To);

                // Keep this between the first device lookup and the consume command. The log after
                // it reads context.SynchronizationId, and consume and delete get the id only
                // through getters, so they read whatever value the context holds when they
                // execute, which is after this request.
                new RequestSynchronizationDataCommand(context, _client, _deviceId, _applicationVersion, _timeRange).Execute(token);

                // Logs the id as it stands on the context once the request has returned.
                LoggingContext.Log.SynchronizationDataPrepared(_customerId, _deviceId, context.SynchronizationId);

                // The getter defers reading the id until the command needs it. The callback writes
                // the downloaded length into the context, where the next log reads it. Every store
                // command below takes its rows from collections on this same context, and none of
                // them receives the client; only the nested pick-list workflow calls the service
                // again.
                new ConsumeSynchronizationDataCommand(
                        context,
                        _customerId,
                        _deviceId,
                        _client, 
                        () => context.SynchronizationId,
                        len => context.SynchronizationDataLength = len)
                    .Execute(token);

                // Reports the length written by the consume callback; if the callback was never
                // invoked, the context's current value is logged.
                LoggingContext.Log.SynchronizationDataDownloaded(_customerId, _deviceId, context.SynchronizationDataLength);

                // Runs before any store command. From here on, later steps work only from the
                // context's collections, and none of them requests the synchronization data again.
                new DeleteSynchronizationDataCommand(() => context.SynchronizationId, _client).Execute(token);

                // The deleted id is read from the context again, the same value the delete command
                // got through its getter.
                LoggingContext.Log.SynchronizationDataDeleted(_customerId, _deviceId, context.SynchronizationId);

                // Customers, user groups, users and user keys are stored in that order through
                // IAccessControlDailyUseSynchronizationDbContext, while the stock entities further
                // down resolve IDailyUseSynchronizationDbContext. Each factory resolves only when
                // the command invokes it. DeletedFirst is applied inside the lambda, so it works
                // on the collection as it stands at that moment.
                new StoreEntitiesToDatabaseCommand<CustomerSettingsView>(
                    () => container.Resolve<AccessControl.DailyUse.Data.IAccessControlDailyUseSynchronizationDbContext>(), 
                    () => context.Customers.DeletedFirst(), 
                    LoggingContext,
                    _customerId, 
                    _deviceId, 
                    UpdateStrategy.Changed)
                    .Execute(token);

                LoggingContext.Log.CustomersSynchronized(_customerId, _deviceId, context.Customers.Count);

                // User groups are stored after customers and before users, with the same
                // database-context factory and UpdateStrategy.Changed.
                new StoreEntitiesToDatabaseCommand<UserGroupView>(
                    () => container.Resolve<AccessControl.DailyUse.Data.IAccessControlDailyUseSynchronizationDbContext>(),
                    () => context.UserGroups.DeletedFirst(),
                    LoggingContext,
                    _customerId, 
                    _deviceId, 
                    UpdateStrategy.Changed)
                    .Execute(token);

                LoggingContext.Log.UserGroupsSynchronized(_customerId, _deviceId, context.UserGroups.Count);

                // Users go through their own command, which takes no UpdateStrategy, unlike the
                // generic stores around it.
                new StoreUsersToDatabaseCommand(
                        () => container.Resolve<AccessControl.DailyUse.Data.IAccessControlDailyUseSynchronizationDbContext>(), 
                        () => context.Users.DeletedFirst(), 
                        LoggingContext,
                        _customerId, 
                        _deviceId)
                    .Execute(token);

                LoggingContext.Log.UsersSynchronized(_customerId, _deviceId, context.Users.Count);

                // User keys are stored after users; the two commands that follow use the same
                // UserKeys collection.
                new StoreEntitiesToDatabaseCommand<UserKey>(
                        () => container.Resolve<AccessControl.DailyUse.Data.IAccessControlDailyUseSynchronizationDbContext>(), 
                        () => context.UserKeys.DeletedFirst(), 
                        LoggingContext,
                        _customerId, _deviceId, 
                        UpdateStrategy.Changed)
                    .Execute(token);

                // The delete command gets the whole UserKeys collection without DeletedFirst, plus
                // the DailyUseUserKey type, and runs right after the same keys were stored.
                new DeleteDailyUseEntitiesFromDatabaseCommand<UserKey, AccessControl.DailyUse.DailyUseUserKey>(
                        () => container.Resolve<AccessControl.DailyUse.Data.IAccessControlDailyUseSynchronizationDbContext>(), 
                        () => context.UserKeys, 
                        LoggingContext,
                        _customerId, _deviceId)
                    .Execute(token);

                // The curried lambda turns a user id into a filter on DailyUseUserKey rows. For a
                // user with id 42 it yields key => key.UserId == 42. The command gets every
                // synchronized user and runs after both users and keys have been stored.
                new DeleteRelatedDailyUseEntititesFromDatabaseCommand<UserView, AccessControl.DailyUse.DailyUseUserKey>(
                        () => container.Resolve<AccessControl.DailyUse.Data.IAccessControlDailyUseSynchronizationDbContext>(), 
                        () => context.Users, 
                        userId => userKey => userKey.UserId == userId, 
                        LoggingContext,
                        _customerId, _deviceId)
                    .Execute(token);

                // The logged count covers the whole received UserKeys collection, not only the
                // rows written or removed.
                LoggingContext.Log.UserKeysSynchronized(_customerId, _deviceId, context.UserKeys.Count);

                // The three quantity restriction sets are stored next, one command each, all
                // through the stock database context with UpdateStrategy.Changed and DeletedFirst.
                new StoreEntitiesToDatabaseCommand<Stock.PickQuantityRestriction>(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                        () => context.PickQuantityRestrictions.DeletedFirst(), 
                        LoggingContext,
                        _customerId, _deviceId, 
                        UpdateStrategy.Changed)
                    .Execute(token);

                LoggingContext.Log.PickQuantityRestrictionsSynchronized(_customerId, _deviceId, context.PickQuantityRestrictions.Count);

                // Time-period restrictions follow the pick restrictions; their count is logged the
                // same way.
                new StoreEntitiesToDatabaseCommand<Stock.TimePeriodQuantityRestriction>(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                        () => context.TimePeriodQuantityRestrictions.DeletedFirst(), 
                        LoggingContext,
                        _customerId, _deviceId, 
                        UpdateStrategy.Changed)
                    .Execute(token);

                LoggingContext.Log.TimePeriodQuantityRestrictionsSynchronized(_customerId, _deviceId, context.TimePeriodQuantityRestrictions.Count);

                // Shift restrictions complete the restriction group.
                new StoreEntitiesToDatabaseCommand<Stock.ShiftQuantityRestriction>(
                         () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                         () => context.ShiftQuantityRestrictions.DeletedFirst(), 
                        LoggingContext,
                        _customerId, _deviceId, 
                        UpdateStrategy.Changed)
                    .Execute(token);

                LoggingContext.Log.ShiftQuantityRestrictionsSynchronized(_customerId, _deviceId, context.ShiftQuantityRestrictions.Count);

                // Access-control settings, and the stock settings after them, are passed as they
                // are, without DeletedFirst, and their logs carry no count.
                new StoreEntitiesToDatabaseCommand<Accesscontrol.DailyUse.SettingsView>(
                        () => container.Resolve<AccessControl.DailyUse.Data.IAccessControlDailyUseSynchronizationDbContext>(), () => context.AccessControlSettings, 
                        LoggingContext,
                        _customerId, _deviceId, 
                        UpdateStrategy.Changed)
                    .Execute(token);

                LoggingContext.Log.AccessControlSettingsSynchronized(_customerId, _deviceId);

                // Stock settings are the last step that runs whether or not any device information
                // was received.
                new StoreEntitiesToDatabaseCommand<Stock.DailyUse.SettingsView>(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                        () => context.StockSettings, 
                        LoggingContext,
                        _customerId, _deviceId, 
                        UpdateStrategy.Changed)
                    .Execute(token);

                LoggingContext.Log.StockSettingsSynchronized(_customerId, _deviceId);

                // In case there is no device, do not try to store it as it may already exist and
                // we are not going to update it anyway
                // When device list is defined but no current device - try to "convert" first device
                // to a current.
                var firstDevice = context.Devices.FirstOrDefault();
                // Both conditions must hold for the skip. For example, with an empty Devices list
                // but a current device set, the else branch runs. When skipped, the rest of the
                // action is left out, including the pick-list workflow, the Completed flag, the
                // trajectory update and the second device lookup.
                if (firstDevice == null && context.CurrentDevice == null)
                {
                    // After this log the action returns. context.Completed is not set here, and
                    // DeviceStructureChanged keeps whatever value it already had.
                    LoggingContext.LogNoDeviceInformationObtainedFromAp(_customerId, _deviceId);
                }
                else
                {
                    // Runs first in the branch, before any of the ACL store commands that receive
                    // the whole context are executed.
                    new SetCurrentDeviceCommand(context).Execute(token);

                    // Vendor and manufacturer settings are stored here, well before
                    // UpdateItemsVendorAndManufacturerCommand, which reads the same two
                    // collections once the items exist.
                    new StoreEntitiesToDatabaseCommand<Stock.DailyUse.VendorSettings>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.VendorSettings.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.VendorsSettingsSynchronized(_customerId, _deviceId, context.VendorSettings.Count);

                    // Manufacturer settings follow vendor settings; both counts are logged from
                    // the received collections.
                    new StoreEntitiesToDatabaseCommand<Stock.DailyUse.ManufacturerSettings>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.ManufacturerSettings.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.ManufactuererSettingsSynchronized(_customerId, _deviceId, context.ManufacturerSettings.Count);

                    // Cost allocation sets are stored before stocks.
                    new StoreEntitiesToDatabaseCommand<Stock.CostAllocationSet>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.CostAllocationSets.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.CostAllocationSetsSynchronized(_customerId, _deviceId, context.CostAllocationSets.Count);

                    // Stocks are written in two passes from the same collection: first every stock
                    // whose Type is not Crib, then the Crib ones in a separate command. Neither
                    // pass uses DeletedFirst. With stocks A (Crib) and B (any other type), B is
                    // stored here and A in the next command.
                    new StoreEntitiesToDatabaseCommand<Stock.Stock>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.Stocks.Where(s => s.Type != StockType.Crib), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    // The two predicates are complements, so together the passes cover every stock
                    // once, and the Crib stocks are always written after all the others.
                    new StoreEntitiesToDatabaseCommand<Stock.Stock>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.Stocks.Where(s => s.Type == StockType.Crib), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    // ACL store commands also receive the context itself and take no
                    // UpdateStrategy. Stock ACLs are stored after both stock passes.
                    new StoreAclEntitiesToDatabaseCommand<Stock.StockAcl>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.StockAcls.DeletedFirst(),
                            context,
                            LoggingContext,
                            _customerId,
                            _deviceId)
                        .Execute(token);

                    // The stock count covers both passes, because it reads the unfiltered
                    // collection.
                    LoggingContext.Log.StocksSynchronized(_customerId, _deviceId, context.Stocks.Count, context.StockAcls.Count);

                    // Devices are stored before their settings, their information and their ACLs.
                    new StoreEntitiesToDatabaseCommand<Stock.Device>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.Devices.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    // Settings and information are not separate collections: they are projected
                    // from each device in context.Devices, so they match the devices in number and
                    // order and are stored after the devices themselves.
                    new StoreEntitiesToDatabaseCommand<Stock.DeviceSettings>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.Devices.Select(device => device.DeviceSettings).DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    // Same projection as above, for each device's DeviceInformation.
                    new StoreEntitiesToDatabaseCommand<Stock.DeviceInformation>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                            () => context.Devices.Select(device => device.DeviceInformation).DeletedFirst(),
                            LoggingContext,
                            _customerId, _deviceId,
                            UpdateStrategy.Changed)
                        .Execute(token);

                    // Device ACLs follow the devices and use the same context-aware ACL command as
                    // the stock ACLs.
                    new StoreAclEntitiesToDatabaseCommand<Stock.DeviceAcl>(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                        () => context.DeviceAcls.DeletedFirst(),
                        context,
                        LoggingContext,
                        _customerId,
                        _deviceId)
                        .Execute(token);

                    // Logs the device and device ACL counts from the received collections.
                    LoggingContext.Log.DevicesSynchronized(_customerId, _deviceId, context.Devices.Count, context.DeviceAcls.Count);

                    // Storage devices use named arguments and a callback. The callback only ever
                    // sets the flag to true, and nothing in this class clears it, so a single call
                    // during the run is enough for DownloadEntitiesInfo to report a structure
                    // change.
                    new StoreStorageDevicesToDatabaseCommand(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.StorageDevices.DeletedFirst(), 
                            deviceStructureChanged: () =>
                            {
                                // This is the only place in this class that writes the flag the
                                // result command reads.
                                context.DeviceStructureChanged = true;
                            },
                            logContext: LoggingContext, 
                            customerId: _customerId,
                            deviceId: _deviceId)
                        .Execute(token);

                    // Storage-device ACLs are stored after the storage devices.
                    new StoreAclEntitiesToDatabaseCommand<Stock.StorageDeviceAcl>(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                        () => context.StorageDeviceAcls.DeletedFirst(),
                        context,
                        LoggingContext,
                        _customerId,
                        _deviceId)
                        .Execute(token);

                    LoggingContext.Log.StorageDevicesSynchronized(_customerId, _deviceId, context.StorageDevices.Count, context.StorageDeviceAcls.Count);

                    // Storage modules are stored through a dedicated command and are then passed,
                    // without DeletedFirst, to the delete command below with the
                    // DailyUseStorageModule type.
                    new StoreStorageModulesToDatabaseCommand(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                        () => context.StorageModules.DeletedFirst(),
                        LoggingContext,
                        _customerId,
                        _deviceId)
                        .Execute(token);

                    // Store-then-delete pair for storage modules; the same collection drives both
                    // commands.
                    new DeleteDailyUseEntitiesFromDatabaseCommand<Stock.StorageModule, Stock.DailyUse.DailyUseStorageModule>(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                        () => context.StorageModules,
                        LoggingContext,
                        _customerId,
                        _deviceId)
                        .Execute(token);

                    LoggingContext.Log.StorageModulesSynchronized(_customerId, _deviceId, context.StorageModules.Count);

                    // Categories are passed as they are, without DeletedFirst. The selector hands
                    // the hierarchical command each category's ParentInternalId.
                    new StoreHierarchicalEntitiesToDatabaseCommand<Stock.ItemCategory>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.ItemCategories, 
                            x => x.ParentInternalId,
                            LoggingContext,
                            _customerId,
                            _deviceId)
                        .Execute(token);

                    LoggingContext.Log.ItemCategoriesSynchronized(_customerId, _deviceId, context.ItemCategories.Count);

                    // Items are stored after categories, storage modules and the vendor and
                    // manufacturer settings, and before their ACLs.
                    new StoreItemsToDatabaseCommand(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                        () => context.Items.DeletedFirst(),
                        LoggingContext,
                        _customerId,
                        _deviceId)
                        .Execute(token);

                    // Item ACLs are stored after the items through the context-aware ACL command.
                    new StoreAclEntitiesToDatabaseCommand<Stock.ItemAcl>(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                        () => context.ItemAcls.DeletedFirst(),
                        context,
                        LoggingContext,
                        _customerId,
                        _deviceId)
                        .Execute(token);

                    // Runs after the items and their ACLs are stored. It reads the same vendor and
                    // manufacturer collections stored at the start of this branch, each again
                    // passed through DeletedFirst.
                    new UpdateItemsVendorAndManufacturerCommand(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                            () => context.VendorSettings.DeletedFirst(),
                            () => context.ManufacturerSettings.DeletedFirst(),
                            LoggingContext,
                            _customerId,
                            _deviceId)
                        .Execute(token);

                    // Logs the item and item ACL counts together.
                    LoggingContext.Log.ItemsSynchronized(_customerId, _deviceId, context.Items.Count, context.ItemAcls.Count);

                    // Documents are stored between items and item-device assignments.
                    new StoreEntitiesToDatabaseCommand<Stock.Document>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.Documents.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.DocumentsSynchronized(_customerId, _deviceId, context.Documents.Count);

                    // Assignments are used twice: the store command gets them through
                    // DeletedFirst, then the delete command gets the raw collection and the
                    // DailyUse counterpart type. The same pair recurs for stock locations, item
                    // location assignments, serialized instances, item action lists, item actions
                    // and code entities.
                    new StoreEntitiesToDatabaseCommand<Stock.ItemDeviceAssignment>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.ItemDeviceAssignments.DeletedFirst(),
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    // Delete half of the item-device assignment pair.
                    new DeleteDailyUseEntitiesFromDatabaseCommand<Stock.ItemDeviceAssignment, Stock.DailyUse.DailyUseItemDeviceAssignment>(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                        () => context.ItemDeviceAssignments,
                        LoggingContext,
                        _customerId,
                        _deviceId)
                        .Execute(token);

                    LoggingContext.Log.ItemDeviceAssignmentsSynchronized(_customerId, _deviceId, context.ItemDeviceAssignments.Count);

                    // Stock locations are stored before the item location assignments.
                    new StoreEntitiesToDatabaseCommand<Stock.StockLocation>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.StockLocations.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    // Delete half of the stock location pair.
                    new DeleteDailyUseEntitiesFromDatabaseCommand<Stock.StockLocation, Stock.DailyUse.DailyUseStockLocation>(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                        () => context.StockLocations,
                        LoggingContext,
                        _customerId,
                        _deviceId)
                        .Execute(token);


                    LoggingContext.Log.StockLocationsSynchronized(_customerId, _deviceId, context.StockLocations.Count);

                    // Item location assignments follow the stock locations, in a store and delete
                    // pair.
                    new StoreEntitiesToDatabaseCommand<Stock.ItemLocationAssignment>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.ItemLocationAssignments.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    // Delete half of the item location assignment pair.
                    new DeleteDailyUseEntitiesFromDatabaseCommand<Stock.ItemLocationAssignment, Stock.DailyUse.DailyUseItemLocationAssignment>(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                        () => context.ItemLocationAssignments,
                        LoggingContext,
                        _customerId,
                        _deviceId)
                        .Execute(token);

                    LoggingContext.Log.ItemLocationAssignmentsSynchronized(_customerId, _deviceId, context.ItemLocationAssignments.Count);

                    // Serialized item instances are stored before their documents, comments and
                    // custom field values.
                    new StoreEntitiesToDatabaseCommand<Stock.SerializedItemInstance>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.SerializedItemInstances.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    // Delete half of the serialized instance pair.
                    new DeleteDailyUseEntitiesFromDatabaseCommand<Stock.SerializedItemInstance, Stock.DailyUse.DailyUseSerializedItemInstance>(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                        () => context.SerializedItemInstances,
                        LoggingContext,
                        _customerId, 
                        _deviceId)
                        .Execute(token);

                    // Runs after the serialized instances are stored and deleted, and before this
                    // run's pick lists, picks and returned quantities are stored further down. The
                    // pick and returned-quantity repositories are resolved when this command is
                    // built, not lazily like the database context.
                    new UpdatePicksOfScrappedSerializedItemInstances(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                        () => context.SerializedItemInstances,
                        container.Resolve<IPickRepository>(),
                        container.Resolve<IReturnedQuantityRepository>(),
                        LoggingContext,
                        _customerId, 
                        _deviceId)
                        .Execute(token);

                    LoggingContext.Log.SerializedItemsSynchronized(_customerId, _deviceId, context.SerializedItemInstances.Count);

                    // Serialized item documents follow the instances.
                    new StoreEntitiesToDatabaseCommand<Stock.SerializedItemDocument>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.SerializedItemDocuments.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.SerializedItemDocumentsSynchronized(_customerId, _deviceId, context.SerializedItemDocuments.Count);

                    // Instance comments come after the serialized item documents.
                    new StoreEntitiesToDatabaseCommand<Stock.SerializedItemInstanceComment>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.SerializedItemInstanceComments.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.SerializedItemInstanceCommentsSynchronized(_customerId, _deviceId, context.SerializedItemInstanceComments.Count);

                    // Spare part relations close the item-related group before the action lists.
                    new StoreEntitiesToDatabaseCommand<Stock.SparePartRelation>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.SparePartRelations.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.SparePartRelationsSynchronized(_customerId, _deviceId, context.SparePartRelations.Count);

                    // The complete command gets the item action lists before they are stored, with
                    // its own database-context factory. The store and delete pair for the same
                    // collection follows.
                    new CompleteItemActionListsCommand(() => container.Resolve<IDailyUseSynchronizationDbContext>(), () => context.ItemActionLists)
                        .Execute(token);

                    // Stores the action lists after the complete command has run on them.
                    new StoreEntitiesToDatabaseCommand<Stock.DailyUse.ItemActionList>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.ItemActionLists.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);
                    // Delete half of the action list pair.
                    new DeleteDailyUseEntitiesFromDatabaseCommand<Stock.DailyUse.ItemActionList, Stock.DailyUse.DailyUseItemActionList>(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                        () => context.ItemActionLists,
                        LoggingContext,
                        _customerId,
                        _deviceId)
                        .Execute(token);

                    // Takes both the ACLs and the lists, and runs after the lists are stored and
                    // deleted but before the ACLs are stored.
                    new CompleteItemActionListsAclCommand(() => container.Resolve<IDailyUseSynchronizationDbContext>(), () => context.ItemActionListAcls, () => context.ItemActionLists)
                        .Execute(token);

                    // Item action list ACLs are stored last in this group.
                    new StoreAclEntitiesToDatabaseCommand<Stock.DailyUse.ItemActionListAcl>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.ItemActionListAcls.DeletedFirst(),
                            context,
                            LoggingContext,
                            _customerId,
                            _deviceId)
                        .Execute(token);

                    LoggingContext.Log.ItemActionListsSynchronized(_customerId, _deviceId, context.ItemActionLists.Count, context.ItemActionListAcls.Count);

                    // Item actions follow the same pattern as the action lists: complete, then
                    // store, then delete.
                    new CompleteItemActionsCommand(() => container.Resolve<IDailyUseSynchronizationDbContext>(), () => context.ItemActions)
                        .Execute(token);

                    new StoreEntitiesToDatabaseCommand<Stock.DailyUse.ItemAction>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.ItemActions.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    // Delete half of the item action pair.
                    new DeleteDailyUseEntitiesFromDatabaseCommand<Stock.DailyUse.ItemAction, Stock.DailyUse.DailyUseItemAction>(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                        () => context.ItemActions,
                        LoggingContext,
                        _customerId,
                        _deviceId)
                        .Execute(token);

                    LoggingContext.Log.ItemActionsSynchronized(_customerId, _deviceId, context.ItemActions.Count);

                    // Entity permissions and shop floor privileges are both stored through the
                    // context-aware ACL command.
                    new StoreAclEntitiesToDatabaseCommand<EntityPermission>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                            () => context.EntityPermissions.DeletedFirst(),
                            context,
                            LoggingContext,
                            _customerId,
                            _deviceId)
                        .Execute(token);

                    // The collection name ShopFlorPrivileges is used as it stands on the context.
                    new StoreAclEntitiesToDatabaseCommand<Stock.DailyUse.ShopFloorPrivileges>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                            () => context.ShopFlorPrivileges.DeletedFirst(),
                            context,
                            LoggingContext,
                            _customerId,
                            _deviceId)
                        .Execute(token);

                    // The cost allocation group runs in this order: level types, levels,
                    // definitions, instances, structures.
                    new StoreEntitiesToDatabaseCommand<Stock.CostAllocationLevelType>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.CostAllocationLevelTypes.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.CostAllocationLevelTypesSynchronized(_customerId, _deviceId, context.CostAllocationLevelTypes.Count);

                    // Levels follow the level types.
                    new StoreEntitiesToDatabaseCommand<Stock.CostAllocationLevel>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.CostAllocationLevels.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.CostAllocationLevelsSynchronized(_customerId, _deviceId, context.CostAllocationLevels.Count);

                    // Definitions follow the levels.
                    new StoreEntitiesToDatabaseCommand<Stock.CostAllocationDefinition>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.CostAllocationDefinitions.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.CostAllocationDefinitionsSynchronized(_customerId, _deviceId, context.CostAllocationDefinitions.Count);

                    // Instances are passed without DeletedFirst, with InternalParentId as the
                    // parent selector; the categories' selector uses ParentInternalId instead.
                    new StoreHierarchicalEntitiesToDatabaseCommand<Stock.CostAllocationInstance>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.CostAllocationInstances, 
                            x => x.InternalParentId,
                            LoggingContext,
                            _customerId,
                            _deviceId)
                        .Execute(token);

                    LoggingContext.Log.CostAllocationInstancesSynchronized(_customerId, _deviceId, context.CostAllocationInstances.Count);

                    // Structures are stored after the instances.
                    new StoreEntitiesToDatabaseCommand<Stock.CostAllocationStructure>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.CostAllocationStructures.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.CostAllocationStructuresSynchronized(_customerId, _deviceId, context.CostAllocationStructures.Count);

                    // Item notifications are passed as they are, without DeletedFirst.
                    new StoreEntitiesToDatabaseCommand<Stock.ItemNotification>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.ItemNotifications, 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.ItemNotificationsSynchronized(_customerId, _deviceId, context.ItemNotifications.Count);

                    // Code entities are stored, then passed to the delete command with the
                    // DailyUseCodeEntity type.
                    new StoreEntitiesToDatabaseCommand<Stock.CodeEntity>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.CodeEntities.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    // Delete half of the code entity pair.
                    new DeleteDailyUseEntitiesFromDatabaseCommand<Stock.CodeEntity, Stock.DailyUse.DailyUseCodeEntity>(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                        () => context.CodeEntities,
                        LoggingContext,
                        _customerId,
                        _deviceId)
                        .Execute(token);

                    LoggingContext.Log.CodeEntitiesSynchronized(_customerId, _deviceId, context.CodeEntities.Count);

                    // Translation entries use their own command, with no UpdateStrategy, and the
                    // collection is passed as it is.
                    new StoreIDbIdentifyableTypeToDatabaseCommand<TranslationEntry>(
                        () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                        () => context.TranslationEntrySettings,
                        LoggingContext,
                        _customerId,
                        _deviceId)
                        .Execute(token);

                    LoggingContext.Log.TranslationEntriesSynchronized(_customerId, _deviceId, context.TranslationEntrySettings.Count);

                    // Item translations also skip DeletedFirst but use the generic store with
                    // UpdateStrategy.Changed.
                    new StoreEntitiesToDatabaseCommand<Stock.ItemTranslation>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                            () => context.ItemTranslationSettings,
                            LoggingContext,
                            _customerId, _deviceId,
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.ItemTranslationsSynchronized(_customerId, _deviceId, context.ItemTranslationSettings.Count);

                    // Assembly item relations are the last entity set before the pick-list
                    // workflow.
                    new StoreEntitiesToDatabaseCommand<Stock.AssemblyItemRelation>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                            () => context.AssemblyItemRelations.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.AssemblyItemRelationsSynchronized(_customerId, _deviceId, context.AssemblyItemRelations.Count);

                    // Synchronize picking tables.
                    new ExecuteActionCommand(t => new DownloadPickListsWorkflow(() => container.Resolve<IDailyUseSynchronizationDbContext>(), _timeRange, _customerId, _deviceId, _applicationVersion, _client).GetWorkflow().Execute(t)).Execute(token);
                    // Runs only after the DownloadPickListsWorkflow above has executed inside its
                    // own ExecuteActionCommand, with the same client, time range, database-context
                    // factory and token. Picks are then stored from this context through a
                    // dedicated command.
                    new StorePickToDatabaseCommand(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.Picks.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId)
                        .Execute(token);

                    // Logs the count of picks received in this context.
                    LoggingContext.Log.PicksSynchronizedFromAP(_customerId, _deviceId, context.Picks.Count);

                    // Pick cost allocations and returned quantities use the pick-related command
                    // and run after the picks are stored.
                    new StorePickRelatedEntityToDatabaseCommand<Stock.DailyUse.PickCostAllocation>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.PickCostAllocations.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId)
                        .Execute(token);

                    LoggingContext.Log.PickCostAllocationsSynchronizedFromAP(_customerId, _deviceId, context.PickCostAllocations.Count);

                    // Returned quantities follow the pick cost allocations.
                    new StorePickRelatedEntityToDatabaseCommand<Stock.DailyUse.ReturnedQuantity>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.ReturnedQuantities.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId)
                        .Execute(token);

                    LoggingContext.Log.ReturnedQuantitiesSynchronizedFromAP(_customerId, _deviceId, context.ReturnedQuantities.Count);

                    // Custom fields are stored first, then their list items, then the item, stock
                    // and serialized-instance values.
                    new StoreEntitiesToDatabaseCommand<Stock.CustomField>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.CustomFields.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.CustomFieldsSynchronized(_customerId, _deviceId, context.CustomFields.Count);

                    // List items follow their custom fields.
                    new StoreEntitiesToDatabaseCommand<Stock.CustomFieldListItem>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.CustomFieldListItems.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.CustomFieldListItemsSynchronized(_customerId, _deviceId, context.CustomFieldListItems.Count);

                    // Item custom field values come after the field definitions.
                    new StoreEntitiesToDatabaseCommand<Stock.ItemCustomFieldValue>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.ItemCustomFieldValues.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.ItemCustomFieldValuesSynchronized(_customerId, _deviceId, context.ItemCustomFieldValues.Count);

                    // Stock custom field values follow the item values.
                    new StoreEntitiesToDatabaseCommand<Stock.StockCustomFieldValue>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.StockCustomFieldValues.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.StockCustomFieldValuesSynchronized(_customerId, _deviceId, context.StockCustomFieldValues.Count);

                    // Serialized-instance custom field values are the last entity set written.
                    new StoreEntitiesToDatabaseCommand<Stock.SerializedItemInstanceCustomFieldValue>(
                            () => container.Resolve<IDailyUseSynchronizationDbContext>(), 
                            () => context.SerializedItemInstanceCustomFieldValues.DeletedFirst(), 
                            LoggingContext,
                            _customerId, _deviceId, 
                            UpdateStrategy.Changed)
                        .Execute(token);

                    LoggingContext.Log.SerializedItemInstanceCustomFieldValuesSynchronized(_customerId, _deviceId, context.SerializedItemInstanceCustomFieldValues.Count);

                    // The flag is set through an ExecuteActionCommand that runs in place with the
                    // same token.
                    new ExecuteActionCommand(_ =>
                    {
                        // Reached only when every earlier step in the branch returned normally.
                        // The flag is set before the trajectory update and the second device
                        // lookup that follow, so an exception in either of those still leaves
                        // Completed true.
                        context.Completed = true;
                    }).Execute(token);

                    // The trajectory command that follows reads every StorageDevice row in the
                    // database set through ToArray, when it invokes the lambda, not only the rows
                    // received in this run. It gets new client factories on each run, and the
                    // device lookup after it runs last in the action.
                    LoggingContext.Log.SfiAllEntitiesImported(_customerId, _deviceId);

                    // When all synchronization conditions are met - update all storages for current 
                    // device in order to have them displayed in web trajectory.
                    new SynchronizeDeviceToTrajectoryCommand(
                        _customerId, 
                        _deviceId,
                        () => container.Resolve<IDailyUseSynchronizationDbContext>().Set<Stock.StorageDevice>().ToArray(),
                        new Accesscontrol.DailyUse.Client.AccessControlDailyUseClientFactory(),
                        new StockDailyUseClientFactory(),
                        LoggingContext)
                        .Execute(token);

                    // Set ap device information in case device format has changed.
                    new GetCurrentDeviceCommand(
                        context,
                        container.Resolve<IDailyUseSynchronizationDbContext>(),
                        _customerId,
                        _deviceId).Execute(token);
                }
            }));

            // The explicit cast throws InvalidCastException if FirstCommand is not an
            // IExecResultCommand<DownloadEntitiesInfo>. The result command is the one added first,
            // so keep any new command from being added ahead of it.
            return (IExecResultCommand<DownloadEntitiesInfo>)pipeline.FirstCommand;
        }
    }
}
