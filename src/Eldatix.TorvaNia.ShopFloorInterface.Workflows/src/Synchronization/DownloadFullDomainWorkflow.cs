/*
 * Downloads a full copy of domain data for one shop-floor device from a remote synchronization
 * service and writes it into the local daily-use databases, one page per command chain.
 * GetWorkflow builds a chain whose action step reads the current device, requests and downloads
 * the page, deletes the remote copy, then stores each entity kind through its own command in a
 * fixed order, all reading a shared FullSynchronizationContext. The result step returns the final
 * device information or, while page ids remain, a nested workflow on a fresh context that carries
 * the device, structure flag and page bookkeeping forward.
 */
using Autofac;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.Contracts.DailyUse;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.AccessControl.DailyUse.Data;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Infrastructure.Storage;
using StorageModule = Eldatix.TorvaNia.Stock.StorageModule;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Client;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Workflows.Commands;
using Eldatix.TorvaNia.Workflows.Commands.CommandPipelineConnectors;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
    /// <summary>
    /// A Workflow subclass that captures one device's download parameters in readonly fields, so
    /// every call to GetWorkflow builds a new command chain and context from the same inputs.
    /// </summary>
    internal class DownloadFullDomainWorkflow : Workflow
    {
        /// <summary>
        /// Customer and device identifiers go to nearly every command and log call below, so each
        /// step and log entry is attributed to this device.
        /// </summary>
        private readonly int _customerId;
        private readonly string _deviceId;
        /// <summary>
        /// Used only by RequestFullDomainSynchronizationDataCommand when the page of data is
        /// requested.
        /// </summary>
        private readonly string _applicationVersion;
        /// <summary>
        /// Shared by the request, consume and delete commands, which are the steps that talk to the
        /// remote side; the local store steps never use it.
        /// </summary>
        private readonly ISynchronizationHttpClient _client;
        /// <summary>
        /// Logged on the first page and passed to the synchronization request; it does not change
        /// the order or choice of the store steps.
        /// </summary>
        private readonly bool _initialSynchronization;

        /// <summary>
        /// Passes null as the container, leaving GetWorkflow to use the base Container property or,
        /// when that is null, a container built by DomainContainerBuilder.
        /// </summary>
        public DownloadFullDomainWorkflow(int customerId, string deviceId, string applicationVersion, ISynchronizationHttpClient client, bool initialSynchronization) : this(customerId, deviceId, applicationVersion, client, initialSynchronization, null)
        {
        }

        /// <summary>
        /// Hands an explicit Autofac container to the base Workflow constructor; when it is
        /// available through Container, GetWorkflow uses it instead of building one.
        /// </summary>
        internal DownloadFullDomainWorkflow(int customerId, string deviceId, string applicationVersion, ISynchronizationHttpClient client, bool initialSynchronization, IContainer container) : base(container)
        {
            this._customerId = customerId;
            this._deviceId = deviceId;
            this._applicationVersion = applicationVersion;
            this._client = client;
            this._initialSynchronization = initialSynchronization;
        }

        /// <summary>
        /// Entry point for a full download: it starts the first page with FirstPage set, so the
        /// start-of-download log entries are written once, while follow-up pages come from the
        /// private overload without that flag.
        /// </summary>
        public IExecResultCommand<DownloadEntitiesInfo> GetWorkflow()
        {
            // FirstPage is the only value set here; the remaining state of the context is left for
            // the chain's commands to fill.
            return this.GetWorkflow(new FullSynchronizationContext { FirstPage = true });
        }

        /// <summary>
        /// Builds a three-part chain: a result step that reports what was downloaded, an exception
        /// hook, and an action that does all work for one page. Each part closes over the same
        /// context object, so the device, structure flag and page ids the action leaves behind are
        /// what the result step reads.
        /// </summary>
        private IExecResultCommand<DownloadEntitiesInfo> GetWorkflow(FullSynchronizationContext context)
        {
            // Links the commands added below into one chain; the method hands back its
            // FirstCommand.
            CommandSuccessorConnector commandSuccessorConnector = new CommandSuccessorConnector();
            // Tags log output with the workflow name, device and customer before any command runs;
            // the name passed is a fixed string that differs from the class name.
            SetLogContext("DownloadEntitiesWorkflow", _deviceId, _customerId);
            // Evaluated on every GetWorkflow call, including the recursive one for the next page.
            // All store lambdas below capture this local and resolve their database contexts from
            // it only when they are invoked.
            var container = Container ?? DomainContainerBuilder.CreateContainer();

            // Workflow Definition:
            commandSuccessorConnector.Add(new ResultCommand<DownloadEntitiesInfo>(() =>
            {
                // Check if previous iteration(s) of this download are not complete. In that case return a workflow for the remaining pages.
                if (context.SynchronizationIds?.Length > 0)
                {
                    // Execute all non-completed iterations.
                    return new DownloadEntitiesInfo(context.CurrentDevice, context.DeviceStructureChanged, GetWorkflow(new FullSynchronizationContext
                    {
                        CurrentDevice = context.CurrentDevice,
                        DeviceStructureChanged = context.DeviceStructureChanged,
                        SynchronizationIds = context.SynchronizationIds,
                        SynchronizationPagesCount = context.SynchronizationPagesCount
                    }));
                }

                // Reached when no page ids remain; null and empty both fail the ?.Length > 0 test
                // above, because a null length compares as false. A missing device is only logged,
                // and the result below still carries the null device and the structure flag.
                if (context.CurrentDevice == null)
                {
                    LoggingContext.LogNoDeviceInformationObtainedFromAp(_customerId, _deviceId);
                }

                // Built without a nested workflow, unlike the branch above that hands over the
                // remaining pages together with the current device and structure flag.
                return new DownloadEntitiesInfo(context.CurrentDevice, context.DeviceStructureChanged);
            }));
            // Hooks the base class's TraceException into the chain as its exception handler; the
            // meaning of the boolean flag is defined by OnExceptionCommand.
            commandSuccessorConnector.Add(new OnExceptionCommand(true, TraceException));

            // Does all work for one page. Each command is created and executed in the written
            // order with the same cancellation token, so a later step can use rows written by an
            // earlier one, and an exception thrown by any Execute call skips every step after it.
            commandSuccessorConnector.Add(new ExecuteActionCommand(token =>
            {
                // FirstPage is true only for the context made by the public GetWorkflow; the
                // nested contexts for later pages do not set it, so these start entries appear
                // once per full synchronization rather than once per page.
                if (context.FirstPage)
                {
                    // Log download start of initial iteration.
                    LoggingContext.Log.DownloadStartedForDevice(_customerId, _deviceId);
                    LoggingContext.LogSynchronizationKind(_customerId, _deviceId, _initialSynchronization);
                }

                // Given the daily-use database context and the shared context before the request
                // is made; the same command runs again as the very last step, after every store on
                // this page.
                new GetCurrentDeviceCommand(context, container.Resolve<IDailyUseSynchronizationDbContext>(), _customerId, _deviceId).Execute(token);

                if (context.FirstPage)
                {
                    // Full synchronization has been requested by user but it might be that it will take a few interations to download.
                    LoggingContext.FullSynchronizationRequested(_customerId, _deviceId);
                }
                // Prepare synchronization of device data.
                new RequestFullDomainSynchronizationDataCommand(context, _client, _deviceId, _applicationVersion, _initialSynchronization).Execute(token);

                // Pages done are computed as the total minus the ids still pending. Example:
                // SynchronizationPagesCount 5 with 3 remaining ids logs progress 2 of 5.
                // SynchronizationIds is read without a null check here, so the request step must
                // have left an array in the context by now.
                LoggingContext.LogSynchronizationPageProgress(_customerId, _deviceId,
                    (context.SynchronizationPagesCount - context.SynchronizationIds.Length), context.SynchronizationPagesCount);
                // SynchronizationId identifies the remote data prepared for this page; the consume
                // and delete commands receive it through lambdas, so each reads its value at the
                // moment it runs.
                LoggingContext.Log.SynchronizationDataPrepared(_customerId, _deviceId, context.SynchronizationId);

                // Download all data.
                new ConsumeFullDomainSynchronizationDataCommand(context, _customerId, _deviceId, _client, () => context.SynchronizationId, len => context.SynchronizationDataLength = len).Execute(token);
                // The length logged here is whatever the consume command handed to its setter
                // callback above.
                LoggingContext.Log.SynchronizationDataDownloaded(_customerId, _deviceId, context.SynchronizationDataLength);

                // Delete no longer needed synch data in online web site.
                new DeleteSynchronizationDataCommand(() => context.SynchronizationId, _client).Execute(token);
                // Deletion follows the download directly and precedes every local store, so all
                // remaining steps work only from data already held in the context.
                LoggingContext.Log.SynchronizationDataDeleted(_customerId, _deviceId, context.SynchronizationId);

                // Synchronize AccessControl.

                // Synchronize CustomerSettings.
                new StoreEntitiesToDatabaseCommand<CustomerSettingsView>(
                    () => container.Resolve<IAccessControlDailyUseSynchronizationDbContext>(),
                    () => context.Customers.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed).Execute(token);
                // Like every per-entity count log below, this one is written only when its
                // collection is non-empty, so a page without customers adds no entry.
                if (context.Customers.Count > 0)
                    LoggingContext.Log.CustomersSynchronized(_customerId, _deviceId, context.Customers.Count);

                // Synchronize UserGroups.
                new StoreEntitiesToDatabaseCommand<UserGroupView>(
                    () => container.Resolve<IAccessControlDailyUseSynchronizationDbContext>(),
                    () => context.UserGroups.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed).Execute(token);
                // User groups go to the access control daily-use context, the same one used for
                // customers, users and user keys.
                if (context.UserGroups.Count > 0)
                    LoggingContext.Log.UserGroupsSynchronized(_customerId, _deviceId, context.UserGroups.Count);

                // Synchronize Users.
                new StoreUsersToDatabaseCommand(
                    () => container.Resolve<IAccessControlDailyUseSynchronizationDbContext>(),
                    () => context.Users.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId).Execute(token);
                // Users are written by a dedicated StoreUsersToDatabaseCommand that takes no
                // UpdateStrategy, unlike the generic stores around it.
                if (context.Users.Count > 0)
                    LoggingContext.Log.UsersSynchronized(_customerId, _deviceId, context.Users.Count);

                // Synchronize UserKeys.
                new StoreEntitiesToDatabaseCommand<UserKey>(
                    () => container.Resolve<IAccessControlDailyUseSynchronizationDbContext>(),
                    () => context.UserKeys.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed).Execute(token);

                //// Delete relations for the downloaded users to avoid unique key violation from client to server.
                //// this is because we need the user ids here (string) to prune obsolete keys.
                new DeleteDailyUseEntitiesFromDatabaseCommand<UserKey, Eldatix.TorvaNia.AccessControl.DailyUse.DailyUseUserKey>(
                    () => container.Resolve<IAccessControlDailyUseSynchronizationDbContext>(),
                   () => context.UserKeys,
                    LoggingContext, _customerId, _deviceId).Execute(token);

                // Delete UserKeys for over written Users. 
                new DeleteRelatedDailyUseEntititesFromDatabaseCommand<UserView, Eldatix.TorvaNia.AccessControl.DailyUse.DailyUseUserKey>(
                    () => container.Resolve<IAccessControlDailyUseSynchronizationDbContext>(),
                    () => context.Users,
                    (userId) => (userKey) => userKey.UserId == userId,
                    LoggingContext, _customerId, _deviceId).Execute(token);

                // Logged only after both deletes above have run: the first receives the downloaded
                // user keys, the second the downloaded users plus a filter mapping each user id to
                // the daily-use keys whose UserId equals it, so keys of a downloaded user are
                // matched even when this page carries none of that user's keys.
                if (context.UserKeys.Count > 0)
                    LoggingContext.Log.UserKeysSynchronized(_customerId, _deviceId, context.UserKeys.Count);

                // Synchronize Stock.

                // Synchronize PickQuantityRestrictions.
                new StoreEntitiesToDatabaseCommand<PickQuantityRestriction>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.PickQuantityRestrictions.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                // The quantity restriction stores resolve the stock daily-use context, whereas the
                // customer, group, user and key steps above resolve the access control one.
                if (context.PickQuantityRestrictions.Count > 0)
                    LoggingContext.Log.PickQuantityRestrictionsSynchronized(_customerId, _deviceId, context.PickQuantityRestrictions.Count);

                // Synchronize TimePeriodQuantityRestrictions.
                new StoreEntitiesToDatabaseCommand<TimePeriodQuantityRestriction>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.TimePeriodQuantityRestrictions.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                if (context.TimePeriodQuantityRestrictions.Count > 0)
                    LoggingContext.Log.TimePeriodQuantityRestrictionsSynchronized(_customerId, _deviceId, context.TimePeriodQuantityRestrictions.Count);

                // Synchronize ShiftQuantityRestrictions.
                new StoreEntitiesToDatabaseCommand<ShiftQuantityRestriction>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ShiftQuantityRestrictions.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                // Shift restrictions close the group of three restriction kinds, each stored with
                // UpdateStrategy.Changed and logged with its own count.
                if (context.ShiftQuantityRestrictions.Count > 0)
                    LoggingContext.Log.ShiftQuantityRestrictionsSynchronized(_customerId, _deviceId, context.ShiftQuantityRestrictions.Count);

                // Synchronize AccessControlSettings.
                new StoreEntitiesToDatabaseCommand<Eldatix.TorvaNia.AccessControl.DailyUse.SettingsView>(
                    () => container.Resolve<IAccessControlDailyUseSynchronizationDbContext>(),
                    () => context.AccessControlSettings,
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                // Among the store steps, AccessControlSettings, StockSettings, the split Stocks,
                // ItemCategories, CostAllocationInstances, ItemNotifications and both translation
                // collections are handed over without DeletedFirst. This settings log carries no
                // count.
                if (context.AccessControlSettings.Count > 0)
                    LoggingContext.Log.AccessControlSettingsSynchronized(_customerId, _deviceId);

                // Synchronize StockSettings.
                new StoreEntitiesToDatabaseCommand<Eldatix.TorvaNia.Stock.DailyUse.SettingsView>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.StockSettings,
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                // Settings logs record only that settings arrived, not how many entries there
                // were.
                if (context.StockSettings.Count > 0)
                    LoggingContext.Log.StockSettingsSynchronized(_customerId, _deviceId);

                // Update CurrentDevice with information (if any) in the downloaded AP device.
                new SetCurrentDeviceCommand(context).Execute(token);

                // Synchronize VendorSettings.
                new StoreEntitiesToDatabaseCommand<VendorSettings>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.VendorSettings.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                // SetCurrentDeviceCommand, run just above with only the context, sits between the
                // settings stores and the vendor store; the context's CurrentDevice is what the
                // result step eventually returns.
                if (context.VendorSettings.Count > 0)
                    LoggingContext.Log.VendorsSettingsSynchronized(_customerId, _deviceId, context.VendorSettings.Count);

                // Synchronize ManufacturerSettings.
                new StoreEntitiesToDatabaseCommand<ManufacturerSettings>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ManufacturerSettings.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                // Vendor and manufacturer settings are read again from the context later, by
                // UpdateItemsVendorAndManufacturerCommand after the item stores.
                if (context.ManufacturerSettings.Count > 0)
                    LoggingContext.Log.ManufactuererSettingsSynchronized(_customerId, _deviceId, context.ManufacturerSettings.Count);

                // Synchronize CostAllocationSets.
                new StoreEntitiesToDatabaseCommand<CostAllocationSet>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.CostAllocationSets.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                // Cost allocation sets are stored here, apart from the level types, levels,
                // definitions, instances and structures handled near the end.
                if (context.CostAllocationSets.Count > 0)
                    LoggingContext.Log.CostAllocationSetsSynchronized(_customerId, _deviceId, context.CostAllocationSets.Count);

                // Stocks

                // Synchronize Stocks.
                new StoreEntitiesToDatabaseCommand<Eldatix.TorvaNia.Stock.Stock>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.Stocks.Where(s => s.Type != StockType.Storage),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);

                // Synchronize all StorageStock CA/SP.
                new StoreEntitiesToDatabaseCommand<Eldatix.TorvaNia.Stock.Stock>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.Stocks.Where(s => s.Type == StockType.Storage),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);

                // Synchronize StockAcl.
                new StoreAclEntitiesToDatabaseCommand<StockAcl>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.StockAcls.DeletedFirst(),
                    context, LoggingContext, _customerId, _deviceId
                ).Execute(token);

                // Stocks were stored in two passes, every stock whose Type is not Storage first
                // and the Storage stocks second; the logged count covers the whole collection
                // across both passes, next to the ACL count.
                if (context.Stocks.Count > 0 ||
                    context.StockAcls.Count > 0)
                    LoggingContext.Log.StocksSynchronized(_customerId, _deviceId, context.Stocks.Count, context.StockAcls.Count);

                // Devices.

                // Synchronize Devices.
                new StoreEntitiesToDatabaseCommand<Device>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.Devices.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);

                // Synchronize DeviceSettings.
                new StoreEntitiesToDatabaseCommand<DeviceSettings>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.Devices.Select(device => device.DeviceSettings).DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);

                // Synchronize DeviceInformation.
                new StoreEntitiesToDatabaseCommand<DeviceInformation>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.Devices.Select(device => device.DeviceInformation).DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed).Execute(token);

                // Synchronize DeviceAcls.
                new StoreAclEntitiesToDatabaseCommand<DeviceAcl>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.DeviceAcls.DeletedFirst(),
                    context, LoggingContext, _customerId, _deviceId).Execute(token);

                // ACL stores such as the device one take the whole context as an extra argument,
                // unlike the plain entity stores. DeviceSettings and DeviceInformation were taken
                // from each downloaded device rather than from collections of their own.
                if (context.Devices.Count > 0 ||
                    context.DeviceAcls.Count > 0)
                    LoggingContext.Log.DevicesSynchronized(_customerId, _deviceId, context.Devices.Count, context.DeviceAcls.Count);

                // Synchronize StorageDevices.
                new StoreStorageDevicesToDatabaseCommand(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.StorageDevices.DeletedFirst(),
                    () => context.DeviceStructureChanged = true,
                    LoggingContext, _customerId, _deviceId).Execute(token);

                // Synchronize StorageDeviceAcls.
                new StoreAclEntitiesToDatabaseCommand<StorageDeviceAcl>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.StorageDeviceAcls.DeletedFirst(),
                    context, LoggingContext, _customerId, _deviceId
                ).Execute(token);

                // The storage device store was given a callback that sets DeviceStructureChanged;
                // that flag is copied into the next page's context and into the result, so a
                // change seen on an earlier page is carried to the final result.
                if (context.StorageDevices.Count > 0 ||
                    context.StorageDeviceAcls.Count > 0)
                    LoggingContext.Log.StorageDevicesSynchronized(_customerId, _deviceId, context.StorageDevices.Count, context.StorageDeviceAcls.Count);

                // Synchronize StorageModules.
                new StoreStorageModulesToDatabaseCommand(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.StorageModules.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId).Execute(token);
                // Storage modules are stored first and then given to the daily-use delete;
                // StorageModule is the alias from the using directive. The same store-then-delete
                // pairing is used for user keys, item device assignments, stock locations, item
                // location assignments, serialized instances, item action lists, item actions and
                // code entities.
                new DeleteDailyUseEntitiesFromDatabaseCommand<StorageModule, DailyUseStorageModule>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.StorageModules,
                    LoggingContext, _customerId, _deviceId).Execute(token);
                if (context.StorageModules.Count > 0)
                    LoggingContext.Log.StorageModulesSynchronized(_customerId, _deviceId, context.StorageModules.Count);

                // Catalogs

                // Synchronize ItemCategories.
                new StoreHierarchicalEntitiesToDatabaseCommand<ItemCategory>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemCategories,
                    x => x.ParentInternalId,
                    LoggingContext, _customerId, _deviceId
                ).Execute(token);
                // Item categories go through the hierarchical store, which receives
                // ParentInternalId to relate each category to its parent; cost allocation
                // instances later use the same command with InternalParentId.
                if (context.ItemCategories.Count > 0)
                    LoggingContext.Log.ItemCategoriesSynchronized(_customerId, _deviceId, context.ItemCategories.Count);

                // Synchronize Items.
                new StoreItemsToDatabaseCommand(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.Items.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId
                ).Execute(token);

                // Synchronize ItemAcls.
                new StoreAclEntitiesToDatabaseCommand<ItemAcl>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemAcls.DeletedFirst(),
                    context, LoggingContext, _customerId, _deviceId
                ).Execute(token);

                // Update Items (denormalize vendor and manufacturer) after all Items have been updated, so the items cascade delete does not remove vendor and manufacturer.
                new UpdateItemsVendorAndManufacturerCommand(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.VendorSettings.DeletedFirst(),
                    () => context.ManufacturerSettings.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId
                ).Execute(token);

                // Logged after the vendor and manufacturer update, so the entry follows every
                // item-related step; the counts come from the downloaded items and ACLs in the
                // context.
                if (context.Items.Count > 0 ||
                    context.ItemAcls.Count > 0)
                    LoggingContext.Log.ItemsSynchronized(_customerId, _deviceId, context.Items.Count, context.ItemAcls.Count);

                // Synchronize Documents.
                new StoreEntitiesToDatabaseCommand<Document>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.Documents.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                if (context.Documents.Count > 0)
                    LoggingContext.Log.DocumentsSynchronized(_customerId, _deviceId, context.Documents.Count);

                // Synchronize ItemDeviceAssignments.
                new StoreEntitiesToDatabaseCommand<ItemDeviceAssignment>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemDeviceAssignments.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                // Runs after the assignment store and, like every daily-use delete here, receives
                // the collection without DeletedFirst.
                new DeleteDailyUseEntitiesFromDatabaseCommand<ItemDeviceAssignment, DailyUseItemDeviceAssignment>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemDeviceAssignments,
                    LoggingContext, _customerId, _deviceId).Execute(token);
                if (context.ItemDeviceAssignments.Count > 0)
                    LoggingContext.Log.ItemDeviceAssignmentsSynchronized(_customerId, _deviceId, context.ItemDeviceAssignments.Count);

                // Synchronize StockLocations.
                new StoreEntitiesToDatabaseCommand<StockLocation>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.StockLocations.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                new DeleteDailyUseEntitiesFromDatabaseCommand<StockLocation, DailyUseStockLocation>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.StockLocations,
                    LoggingContext, _customerId, _deviceId).Execute(token);
                if (context.StockLocations.Count > 0)
                    LoggingContext.Log.StockLocationsSynchronized(_customerId, _deviceId, context.StockLocations.Count);

                // Synchronize ItemLocationAssignment.
                new StoreEntitiesToDatabaseCommand<ItemLocationAssignment>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemLocationAssignments.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                new DeleteDailyUseEntitiesFromDatabaseCommand<ItemLocationAssignment, DailyUseItemLocationAssignment>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemLocationAssignments,
                    LoggingContext, _customerId, _deviceId).Execute(token);
                if (context.ItemLocationAssignments.Count > 0)
                    LoggingContext.Log.ItemLocationAssignmentsSynchronized(_customerId, _deviceId, context.ItemLocationAssignments.Count);

                // Synchronize SerializedItemInstance.
                new StoreEntitiesToDatabaseCommand<SerializedItemInstance>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.SerializedItemInstances.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);

                // Runs before UpdatePicksOfScrappedSerializedItemInstances, which gets the same
                // instances plus pick and returned-quantity repositories resolved immediately from
                // the container rather than through lambdas like the database contexts.
                new DeleteDailyUseEntitiesFromDatabaseCommand<SerializedItemInstance, DailyUseSerializedItemInstance>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.SerializedItemInstances,
                    LoggingContext, _customerId, _deviceId).Execute(token);

                // Update all Picks of Scrapped SI's to get the latest StockId/ShopFloorPickType and remove any orphan pick.
                new UpdatePicksOfScrappedSerializedItemInstances(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.SerializedItemInstances,
                    container.Resolve<IPickRepository>(),
                    container.Resolve<IReturnedQuantityRepository>(),
                    LoggingContext, _customerId, _deviceId).Execute(token);

                // Written after the pick update, so it appears only if the store, the delete and
                // the pick update all finished without an exception.
                if (context.SerializedItemInstances.Count > 0)
                    LoggingContext.Log.SerializedItemsSynchronized(_customerId, _deviceId, context.SerializedItemInstances.Count);

                // Synchronize SerializedItemDocuments.
                new StoreEntitiesToDatabaseCommand<SerializedItemDocument>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.SerializedItemDocuments.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed)
                .Execute(token);
                if (context.SerializedItemDocuments.Count > 0)
                    LoggingContext.Log.SerializedItemDocumentsSynchronized(_customerId, _deviceId, context.SerializedItemDocuments.Count);

                // Synchronize SerializedItemInstanceComments.
                new StoreEntitiesToDatabaseCommand<SerializedItemInstanceComment>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.SerializedItemInstanceComments.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                if (context.SerializedItemInstanceComments.Count > 0)
                    LoggingContext.Log.SerializedItemInstanceCommentsSynchronized(_customerId, _deviceId, context.SerializedItemInstanceComments.Count);

                // Synchronize SparePartRelation.
                new StoreEntitiesToDatabaseCommand<SparePartRelation>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.SparePartRelations.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                if (context.SparePartRelations.Count > 0)
                    LoggingContext.Log.SparePartRelationsSynchronized(_customerId, _deviceId, context.SparePartRelations.Count);

                // Synchronize ItemActionList.
                new CompleteItemActionListsCommand(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemActionLists
                ).Execute(token);
                // The ItemActionList store runs only after CompleteItemActionListsCommand has been
                // given the same downloaded lists; the delete after the store receives them once
                // more.
                new StoreEntitiesToDatabaseCommand<ItemActionList>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemActionLists.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed)
                .Execute(token);

                // Delete relations for the downloaded ItemActionList to avoid unique key violation from client to server.
                new DeleteDailyUseEntitiesFromDatabaseCommand<ItemActionList, DailyUseItemActionList>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                   () => context.ItemActionLists,
                    LoggingContext, _customerId, _deviceId).Execute(token);


                // Receives both the ACLs and the lists and runs before the ACL store, the same
                // complete-then-store order used for the lists themselves.
                new CompleteItemActionListsAclCommand(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemActionListAcls,
                    () => context.ItemActionLists
                ).Execute(token);
                // Stock.DailyUse.ItemActionListAcl is a partial namespace name, resolved through
                // the enclosing Eldatix.TorvaNia namespace.
                new StoreAclEntitiesToDatabaseCommand<Stock.DailyUse.ItemActionListAcl>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemActionListAcls.DeletedFirst(),
                    context, LoggingContext, _customerId, _deviceId
                ).Execute(token);
                // One entry covers lists and their ACLs, written when either collection is
                // non-empty.
                if (context.ItemActionLists.Count > 0 ||
                    context.ItemActionListAcls.Count > 0)
                    LoggingContext.Log.ItemActionListsSynchronized(_customerId, _deviceId, context.ItemActionLists.Count, context.ItemActionListAcls.Count);

                // Item actions follow the same order as the lists: complete, store, then the
                // daily-use delete.
                new CompleteItemActionsCommand(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemActions
                ).Execute(token);

                // Synchronize ItemAction.
                new StoreEntitiesToDatabaseCommand<ItemAction>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemActions.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed)
                .Execute(token);
                // Delete relations for the downloaded ItemAction to avoid unique key violation from client to server.
                new DeleteDailyUseEntitiesFromDatabaseCommand<ItemAction, DailyUseItemAction>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemActions,
                    LoggingContext, _customerId, _deviceId).Execute(token);
                if (context.ItemActions.Count > 0)
                    LoggingContext.Log.ItemActionsSynchronized(_customerId, _deviceId, context.ItemActions.Count);

                // Synchronize Device/Email permissions
                new StoreAclEntitiesToDatabaseCommand<EntityPermission>(
                   () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                   () => context.EntityPermissions.DeletedFirst(),
                   context, LoggingContext, _customerId, _deviceId).Execute(token);

                // Synchronize ShopFloorPrivileges
                new StoreAclEntitiesToDatabaseCommand<ShopFloorPrivileges>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ShopFlorPrivileges.DeletedFirst(),
                    context, LoggingContext, _customerId, _deviceId).Execute(token);

                // Cost Allocations

                // Synchronize CostAllocationLevelTypes
                new StoreEntitiesToDatabaseCommand<CostAllocationLevelType>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.CostAllocationLevelTypes.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed)
                .Execute(token);
                // Cost allocation data is stored in this order: level types, levels, definitions,
                // instances, then structures, each by its own command.
                if (context.CostAllocationLevelTypes.Count > 0)
                    LoggingContext.Log.CostAllocationLevelTypesSynchronized(_customerId, _deviceId, context.CostAllocationLevelTypes.Count);

                new StoreEntitiesToDatabaseCommand<CostAllocationLevel>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.CostAllocationLevels.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed)
                .Execute(token);
                if (context.CostAllocationLevels.Count > 0)
                    LoggingContext.Log.CostAllocationLevelsSynchronized(_customerId, _deviceId, context.CostAllocationLevels.Count);

                new StoreEntitiesToDatabaseCommand<CostAllocationDefinition>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.CostAllocationDefinitions.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed)
                .Execute(token);
                if (context.CostAllocationDefinitions.Count > 0)
                    LoggingContext.Log.CostAllocationDefinitionsSynchronized(_customerId, _deviceId, context.CostAllocationDefinitions.Count);

                // Instances use the hierarchical store keyed on InternalParentId and, like item
                // categories, receive the collection as downloaded.
                new StoreHierarchicalEntitiesToDatabaseCommand<CostAllocationInstance>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.CostAllocationInstances,
                    x => x.InternalParentId,
                    LoggingContext, _customerId, _deviceId)
                .Execute(token);
                if (context.CostAllocationInstances.Count > 0)
                    LoggingContext.Log.CostAllocationInstancesSynchronized(_customerId, _deviceId, context.CostAllocationInstances.Count);

                // Synchronize CostAllocation Structures.
                new StoreEntitiesToDatabaseCommand<CostAllocationStructure>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.CostAllocationStructures.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                if (context.CostAllocationStructures.Count > 0)
                    LoggingContext.Log.CostAllocationStructuresSynchronized(_customerId, _deviceId, context.CostAllocationStructures.Count);

                // Item notifications are stored from the collection as downloaded with the Changed
                // strategy.
                new StoreEntitiesToDatabaseCommand<ItemNotification>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemNotifications,
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed)
                    .Execute(token);
                if (context.ItemNotifications.Count > 0)
                    LoggingContext.Log.ItemNotificationsSynchronized(_customerId, _deviceId, context.ItemNotifications.Count);

                // Code entities follow the store-then-delete pattern, with the delete given the
                // collection without DeletedFirst.
                new StoreEntitiesToDatabaseCommand<CodeEntity>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.CodeEntities.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed)
                    .Execute(token);

                new DeleteDailyUseEntitiesFromDatabaseCommand<CodeEntity, DailyUseCodeEntity>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.CodeEntities,
                    LoggingContext, _customerId, _deviceId).Execute(token);

                if (context.CodeEntities.Count > 0)
                    LoggingContext.Log.CodeEntitiesSynchronized(_customerId, _deviceId, context.CodeEntities.Count);

                // Synchronize Translation Entries.
                new StoreIDbIdentifyableTypeToDatabaseCommand<Eldatix.TorvaNia.Domain.Model.TranslationEntry>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.TranslationEntrySettings,
                    LoggingContext, _customerId, _deviceId).Execute(token);
                // Translation entries use StoreIDbIdentifyableTypeToDatabaseCommand with the fully
                // qualified domain model type and no UpdateStrategy, while item translations below
                // use the generic store with Changed.
                if (context.TranslationEntrySettings.Count > 0)
                    LoggingContext.Log.TranslationEntriesSynchronized(_customerId, _deviceId, context.TranslationEntrySettings.Count);

                // Synchronize ItemTranslation Entries.
                new StoreEntitiesToDatabaseCommand<ItemTranslation>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemTranslationSettings,
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed).Execute(token);
                if (context.ItemTranslationSettings.Count > 0)
                    LoggingContext.Log.ItemTranslationsSynchronized(_customerId, _deviceId, context.ItemTranslationSettings.Count);

                // Synchronize AssemblyItemRelation.
                new StoreEntitiesToDatabaseCommand<AssemblyItemRelation>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.AssemblyItemRelations.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                if (context.AssemblyItemRelations.Count > 0)
                    LoggingContext.Log.AssemblyItemRelationsSynchronized(_customerId, _deviceId, context.AssemblyItemRelations.Count);

                // Synchronize PickList.
                new StoreEntitiesToDatabaseCommand<PickList>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.PickLists.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Newer
                ).Execute(token);
                // Pick lists and their item relations are the only stores here with
                // UpdateStrategy.Newer; the CA, user and user group relations after them use
                // Changed again.
                if (context.PickLists.Count > 0)
                    LoggingContext.Log.PickListsSynchronized(_customerId, _deviceId, context.PickLists.Count);

                // Synchronize PickListItem.
                new StoreEntitiesToDatabaseCommand<PickListItemRelation>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.PickListItems.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Newer
                ).Execute(token);
                if (context.PickListItems.Count > 0)
                    LoggingContext.Log.PickListItemRelationsSynchronized(_customerId, _deviceId, context.PickListItems.Count);

                // Synchronize PickListCA.
                new StoreEntitiesToDatabaseCommand<PickListCARelation>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.PickListCAs.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                if (context.PickListCAs.Count > 0)
                    LoggingContext.Log.PickListCARelationsSynchronized(_customerId, _deviceId, context.PickListCAs.Count);

                // Synchronize PickListUser.
                new StoreEntitiesToDatabaseCommand<PickListUserRelation>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.PickListUsers.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                if (context.PickListUsers.Count > 0)
                    LoggingContext.Log.PickListUserRelationsSynchronized(_customerId, _deviceId, context.PickListUsers.Count);

                // Synchronize PickListUserGroup.
                new StoreEntitiesToDatabaseCommand<PickListUserGroupRelation>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.PickListUserGroups.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                if (context.PickListUserGroups.Count > 0)
                    LoggingContext.Log.PickListUserGroupRelationsSynchronized(_customerId, _deviceId, context.PickListUserGroups.Count);

                // Synchronize Pick.
                new StorePickToDatabaseCommand(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.Picks.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId).Execute(token);
                // Picks use StorePickToDatabaseCommand, while pick cost allocations and returned
                // quantities share a pick-related store; all three logs use the FromAP variants.
                if (context.Picks.Count > 0)
                    LoggingContext.Log.PicksSynchronizedFromAP(_customerId, _deviceId, context.Picks.Count);

                // Synchronize PickCostAllocation.
                new StorePickRelatedEntityToDatabaseCommand<PickCostAllocation>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.PickCostAllocations.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId).Execute(token);
                if (context.PickCostAllocations.Count > 0)
                    LoggingContext.Log.PickCostAllocationsSynchronizedFromAP(_customerId, _deviceId, context.PickCostAllocations.Count);

                // Synchronize ReturnedQuantity.
                new StorePickRelatedEntityToDatabaseCommand<ReturnedQuantity>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ReturnedQuantities.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId).Execute(token);
                if (context.ReturnedQuantities.Count > 0)
                    LoggingContext.Log.ReturnedQuantitiesSynchronizedFromAP(_customerId, _deviceId, context.ReturnedQuantities.Count);

                // Synchronize CustomField.
                new StoreEntitiesToDatabaseCommand<CustomField>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.CustomFields.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed)
                    .Execute(token);
                // Custom fields are stored before their list items and before the item, stock and
                // serialized instance values that follow.
                if (context.CustomFields.Count > 0)
                    LoggingContext.Log.CustomFieldsSynchronized(_customerId, _deviceId, context.CustomFields.Count);

                // Synchronize CustomFieldListItem.
                new StoreEntitiesToDatabaseCommand<CustomFieldListItem>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.CustomFieldListItems.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed)
                    .Execute(token);
                if (context.CustomFieldListItems.Count > 0)
                    LoggingContext.Log.CustomFieldListItemsSynchronized(_customerId, _deviceId, context.CustomFieldListItems.Count);

                // Synchronize ItemCustomFieldValue.
                new StoreEntitiesToDatabaseCommand<ItemCustomFieldValue>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.ItemCustomFieldValues.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                if (context.ItemCustomFieldValues.Count > 0)
                    LoggingContext.Log.ItemCustomFieldValuesSynchronized(_customerId, _deviceId, context.ItemCustomFieldValues.Count);

                // Synchronize StockCustomFieldValue.
                new StoreEntitiesToDatabaseCommand<StockCustomFieldValue>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.StockCustomFieldValues.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                if (context.StockCustomFieldValues.Count > 0)
                    LoggingContext.Log.StockCustomFieldValuesSynchronized(_customerId, _deviceId, context.StockCustomFieldValues.Count);

                // Synchronize SerializedItemInstanceCustomFieldValue.
                new StoreEntitiesToDatabaseCommand<SerializedItemInstanceCustomFieldValue>(
                    () => container.Resolve<IDailyUseSynchronizationDbContext>(),
                    () => context.SerializedItemInstanceCustomFieldValues.DeletedFirst(),
                    LoggingContext, _customerId, _deviceId, UpdateStrategy.Changed
                ).Execute(token);
                if (context.SerializedItemInstanceCustomFieldValues.Count > 0)
                    LoggingContext.Log.SerializedItemInstanceCustomFieldValuesSynchronized(_customerId, _deviceId, context.SerializedItemInstanceCustomFieldValues.Count);

                // Completed is set by a nested ExecuteActionCommand run inline, after all stores
                // but before the trajectory step and the final device read, so it is already true
                // if either of those throws.
                new ExecuteActionCommand(_ =>
                {
                    context.Completed = true;
                }).Execute(token);

                // The import-complete entry is written only when no page ids remain; with ids
                // left, the result step hands back a nested workflow for them instead.
                if (context.SynchronizationIds.Length == 0)
                    LoggingContext.Log.SfiAllEntitiesImported(_customerId, _deviceId);

                // The storage device factory resolves a database context and materializes every
                // StorageDevice row into an array when the command invokes it, so it sees rows
                // stored earlier on this page; new client factories for both daily-use services
                // are created for this call.
                new SynchronizeDeviceToTrajectoryCommand(_customerId, _deviceId,
                    () => container.Resolve<IDailyUseSynchronizationDbContext>().Set<Eldatix.TorvaNia.Stock.StorageDevice>().ToArray(),
                    new AccessControlDailyUseClientFactory(),
                    new StockDailyUseClientFactory(), LoggingContext).Execute(token);

                // Update CurrentDevice with information (if any) in the downloaded AP device.
                new GetCurrentDeviceCommand(context, container.Resolve<IDailyUseSynchronizationDbContext>(), _customerId, _deviceId).Execute(token);
            }));

            // The cast matches the ResultCommand added first to the connector; callers receive the
            // head of the chain built above.
            return (IExecResultCommand<DownloadEntitiesInfo>)commandSuccessorConnector.FirstCommand;
        }
    }
}
