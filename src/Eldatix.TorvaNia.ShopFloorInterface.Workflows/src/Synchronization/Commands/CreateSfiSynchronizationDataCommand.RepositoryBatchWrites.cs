/*
 * Copies daily-use stock data back toward the shop floor interface by comparing each daily-use
 * entity set with the read-only stock data and batch-writing the rows that are new or whose linked
 * version still matches. The writes run inside one compensated unit of work in a fixed sequence:
 * storage modules, stock locations, item device assignments, item location assignments, item
 * action quantities, serialized item instances, and finally synchronization code mappings. Two
 * lookups built at the start are reused by later steps: the device of each stock location, and the
 * newest version of each item action. Each batch call is skipped when its candidate set is empty,
 * except the code-mapping write.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using Eldatix.TorvaNia.Application.Workflows;
    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Domain.Services.Repositories;
    using Eldatix.TorvaNia.Workflows.Commands;
    using Stock.DailyUse;

    /// <summary>
    /// Command for creating synchronization data.
    /// </summary>
    internal partial class CreateSfiSynchronizationDataCommand : RetrySuccessorHandlerCommand
    {
        /// <summary>
        /// Runs the whole synchronization as one retryable step and reports success to the parent
        /// state once every batch write has been awaited.
        /// </summary>
        protected override async
            Task<IWorkflowResult> ExecuteCore(IWorkflowState parentState)
        {
            // The unit-of-work service comes from the command's service provider rather than a
            // constructor.
            var uowService = ServiceProvider.GetService<IUnitOfWorkService>();
            // All repository writes below happen inside this compensated unit of work, which the
            // using block disposes after the code-mapping write.
            using (var uow = uowService.OpenCompensatedUnitOfWork(null))
            {
                // Resolve the device of each stock location
                var allStockLocations =
                    await StockDataProvider.GetAllStockLocations();

                // Every device is loaded once and reused to filter storage modules and stock
                // locations by device, and to build the location lookup.
                var allStorageDevices =
                    await StockDataProvider.GetAllStorageDevices();

                // The join followed by a second from-clause is an inner join, so stock locations
                // without a matching device are dropped. Grouping by Id keeps one row per
                // location. For example, if location 7 matched two devices, only the first row
                // survives. Later joins against this list therefore match at most once per
                // location.
                var locations =
                    (from stockLocation in allStockLocations
                     join storageDevice in allStorageDevices
                     on stockLocation.StorageDeviceId equals storageDevice.Id
                         into storageDevices
                     from storageDevice in storageDevices
                     select new
                     {
                         // Only the location Id and its device's DeviceId are kept in this
                         // anonymous row.
                         stockLocation.Id,
                         storageDevice.DeviceId
                     })
                    .GroupBy(x => x.Id)
                    .Select(x => x.FirstOrDefault())
                    .ToList();

                // Use the latest version of each item action
                var itemActions =
                    (await DailyUseItemRepository.ListItemActions())
                        .GroupBy(x => x.Id)
                        .Select(x => x
                            .OrderByDescending(action => action.OrderVersion)
                            .ThenByDescending(action => action.Type)
                            .FirstOrDefault())
                        .ToList();

                // Daily use storage modules
                var dailyUseStorageModules =
                    await DailyUseStorageModuleRepository
                        .ListStorageModules();

                // The read-only storage modules provide the Version compared below. They are also
                // used again when building the code mappings.
                var readOnlyStorageModules =
                    await StockDataProvider.GetAllStorageModules();

                // A daily-use module qualifies only if its StorageDeviceId matches a known device.
                // It is then either new (no read-only module with that Id, and not deleted) or its
                // LinkedEntityVersion equals the read-only module's Version. Distinct removes
                // repeats by the comparer's equality.
                var createableOrModifiedStorageModules =
                    (from dailyUseStorageModule in dailyUseStorageModules
                     join storageDevice in allStorageDevices
                     on dailyUseStorageModule.StorageDeviceId equals
                         storageDevice.Id
                     join readOnlyStorageModule in
                         readOnlyStorageModules
                     on dailyUseStorageModule.Id equals
                         readOnlyStorageModule.Id into joined
                     from readOnlyStorageModule in joined.DefaultIfEmpty()
                     where (readOnlyStorageModule == null &&
                         !dailyUseStorageModule.IsDeleted) ||
                         readOnlyStorageModule?.Version ==
                         dailyUseStorageModule.LinkedEntityVersion
                     select dailyUseStorageModule)
                    .Distinct(DailyUseEntityComparer.Instance);

                // The query is deferred, so Any evaluates the joins and the batch call evaluates
                // them again. The write is skipped when no module qualifies.
                if (createableOrModifiedStorageModules.Any())
                {
                    // Modules are written before stock locations, within the same unit of work.
                    await DailyUseStorageModuleRepository
                        .BatchCreateOrUpdateStorageModules(
                            createableOrModifiedStorageModules);
                }

                // Daily use stock locations
                var dailyUseStockLocations =
                    await DailyUseStockLocationRepository
                        .ListStockLocations();

                // Stock locations are fetched again here as the read-only side of the version
                // comparison.
                var readOnlyStockLocations =
                    await StockDataProvider.GetAllStockLocations();

                // The same rule as for storage modules applies. The location must belong to a
                // known device, and must be either new and not deleted, or linked to the current
                // read-only Version.
                var createableOrModifiedStockLocations =
                    (from dailyUseStockLocation in dailyUseStockLocations
                     join storageDevice in allStorageDevices
                     on dailyUseStockLocation.StorageDeviceId equals
                         storageDevice.Id
                     join readOnlyStockLocation in
                        readOnlyStockLocations
                     on dailyUseStockLocation.Id equals
                        readOnlyStockLocation.Id into joined
                     from readOnlyStockLocation in joined.DefaultIfEmpty()
                     where (readOnlyStockLocation == null &&
                        !dailyUseStockLocation.IsDeleted) ||
                        readOnlyStockLocation?.Version ==
                            dailyUseStockLocation.LinkedEntityVersion
                     select dailyUseStockLocation)
                    .Distinct(DailyUseEntityComparer.Instance);

                // Skipped when no stock location qualifies.
                if (createableOrModifiedStockLocations.Any())
                {
                    await DailyUseStockLocationRepository
                        .BatchCreateOrUpdateStockLocations(
                            createableOrModifiedStockLocations);
                }

                // Daily use item device assignments
                var dailyUseAssignments =
                    await DailyUseItemDeviceAssignmentRepository
                    .ListItemDeviceAssignments(false);

                // Read-only item-to-device assignments, matched by Id below.
                var readOnlyItemDeviceAssignments =
                    await StockDataProvider
                        .GetAllItemStorageDeviceAssignmentsAsync();

                // Unlike modules and locations, there is no device filter here.
                // PendingSynchronization forces an assignment in regardless of versions, and the
                // list is materialized so Any and the batch write see the same rows.
                var createableOrModifiedDeviceAssignments =
                    (from dailyUseAssignment in dailyUseAssignments
                     join itemDeviceAssignment in
                         readOnlyItemDeviceAssignments
                     on dailyUseAssignment.Id equals itemDeviceAssignment.Id
                         into joined
                     from itemDeviceAssignment in
                         joined.DefaultIfEmpty()
                     where dailyUseAssignment.PendingSynchronization ||
                         (itemDeviceAssignment == null &&
                         !dailyUseAssignment.IsDeleted) ||
                         itemDeviceAssignment?.Version ==
                            dailyUseAssignment.LinkedEntityVersion
                     select dailyUseAssignment).ToList();

                // Skipped when nothing qualifies.
                if (createableOrModifiedDeviceAssignments.Any())
                {
                    await DailyUseItemDeviceAssignmentRepository
                        .BatchCreateOrUpdateItemDeviceAssignments(
                            createableOrModifiedDeviceAssignments);
                }

                // Daily use item location assignments
                var dailyUseItemLocationAssignments =
                    await DailyUseItemLocationAssignmentRepository
                        .ListItemLocationAssignments(false);

                // Read-only item-to-location assignments, matched by Id below.
                var readOnlyItemLocationAssignments =
                    await StockDataProvider
                        .GetAllItemStockLocationAssignmentsAsync();

                // The inner join on locations keeps only assignments whose LocationId names a
                // stock location that has a device. After that, the same rule applies: pending,
                // new and not deleted, or version-linked.
                var createableOrModifiedItemLocationAssignments =
                    (from dailyUseAssignment in dailyUseItemLocationAssignments
                     join location in locations
                     on dailyUseAssignment.LocationId equals location.Id
                     join itemLocationAssignment in
                         readOnlyItemLocationAssignments
                     on dailyUseAssignment.Id equals
                         itemLocationAssignment.Id into joined
                     from readOnlyItemLocationAssignment in
                         joined.DefaultIfEmpty()
                     where dailyUseAssignment.PendingSynchronization ||
                         (readOnlyItemLocationAssignment == null &&
                         !dailyUseAssignment.IsDeleted) ||
                         readOnlyItemLocationAssignment?.Version ==
                             dailyUseAssignment.LinkedEntityVersion
                     select
                        dailyUseAssignment)
                    .ToList();

                // Skipped when nothing qualifies.
                if (createableOrModifiedItemLocationAssignments.Any())
                {
                    await DailyUseItemLocationAssignmentRepository
                        .BatchCreateOrUpdateItemLocationAssignments(
                            createableOrModifiedItemLocationAssignments);
                }

                // Daily use item action quantities
                var dailyUseItemActionQuantities =
                    await DailyUseItemRepository.ListItemActionQuantities();

                // Action lists are used only as a filter, so a quantity whose action points to an
                // unlisted ItemActionListId is dropped.
                var itemActionLists =
                    await DailyUseItemRepository.ListItemActionLists();

                // There is no read-only side here. A quantity is taken when it is pending, or when
                // its LinkedEntityVersion equals the Version of the newest item action with its
                // ItemActionId. For example, an action with OrderVersion 1 and 2 is compared
                // through its OrderVersion 2 row. If OrderVersion ties, the higher Type wins.
                var createableItemActionQuantities =
                    (from itemActionQuantity in dailyUseItemActionQuantities
                     join itemAction in itemActions
                     on
                         itemActionQuantity.ItemActionId equals
                         itemAction.Id
                     join itemActionList in itemActionLists
                     on itemAction.ItemActionListId equals itemActionList.Id
                     where itemActionQuantity.PendingSynchronization ||
                         itemActionQuantity.LinkedEntityVersion ==
                             itemAction.Version
                     select
                         itemActionQuantity)
                    .ToList();

                // Skipped when no quantity qualifies.
                if (createableItemActionQuantities.Any())
                {
                    await DailyUseItemRepository
                        .BatchCreateOrUpdateItemActionQuantities(
                            createableItemActionQuantities);
                }

                // Daily use serialized item instances
                var dailyUseSerializedInstances =
                    await DailyUseItemRepository
                        .ListSerializedItemInstances();

                // Read-only serialized instances, matched by Id below.
                var readOnlyInstances =
                    await StockDataProvider
                        .ListSerializedItemInstancesAsync();

                // The location join is a left join, so instances without a known stock location
                // are not dropped by it. Selection depends only on being new and not deleted, or
                // on the version link.
                var createableOrModifiedInstances =
                    (from dailyUseInstance in dailyUseSerializedInstances
                     join location in locations
                     on dailyUseInstance.StockLocationId equals location.Id
                         into joinedStockLocations
                     from location in joinedStockLocations.DefaultIfEmpty()
                     join instance in readOnlyInstances
                     on dailyUseInstance.Id equals instance.Id
                         into joined
                     from readOnlyInstance in
                         joined.DefaultIfEmpty()
                     where (readOnlyInstance == null &&
                         !dailyUseInstance.IsDeleted) ||
                         readOnlyInstance?.Version ==
                             dailyUseInstance.LinkedEntityVersion
                     select dailyUseInstance)
                    .ToList();

                // Skipped when no instance qualifies.
                if (createableOrModifiedInstances.Any())
                {
                    await DailyUseItemRepository
                        .BatchCreateOrUpdateSerializedItemInstances(
                            createableOrModifiedInstances);
                }

                // Create synchronization code mappings
                var dailyUseCodeEntities =
                    await DailyUseSynchronizationRepository
                    .ListSynchronizationIdCodes();

                // Each code entity is matched against stock locations and storage modules through
                // composite keys of EntityId and a fixed type name. An entity of type
                // "StockLocation" can only hit the location join, and one of type "StorageModule"
                // can only hit the module join. The where clause keeps only codes whose entity was
                // found.
                var codeMappings =
                    (from dailyUseCodeEntity in dailyUseCodeEntities
                     join location in locations
                     on new
                     {
                         // These anonymous key members must match the right-hand key in names,
                         // types and order for the equality join to compile.
                         dailyUseCodeEntity.EntityId,
                         dailyUseCodeEntity.EntityType
                     }
                     equals new
                     {
                         // Renaming Id to EntityId and adding the literal type lines this key up
                         // with the code entity's key.
                         EntityId = location.Id,
                         EntityType = "StockLocation"
                     }
                     into joinedStockLocations
                     join storageModule in readOnlyStorageModules
                     on new
                     {
                         // This is the same composite key as for locations, now matched against
                         // the storage module side.
                         dailyUseCodeEntity.EntityId,
                         dailyUseCodeEntity.EntityType
                     }
                     equals new
                     {
                         // Only storage modules from the read-only stock data can match here, not
                         // the daily-use modules.
                         EntityId = storageModule.Id,
                         EntityType = "StorageModule"
                     }
                     into joinedStorageModules
                     from location in joinedStockLocations.DefaultIfEmpty()
                     from storageModule in joinedStorageModules.DefaultIfEmpty()
                     where location != null || storageModule != null
                     select new CodeMapping
                     {
                         // The entity's code maps to its Id, so a StockLocation entity with Id 42
                         // and code "A-01" maps "A-01" to 42.
                         ExternalCode = dailyUseCodeEntity.Code,
                         InternalCode = dailyUseCodeEntity.EntityId,
                         MappingType =
                             CodeMappingTypeConstants.DailyUse
                     })
                    .ToList();

                // Called even when codeMappings is empty, unlike the earlier batch writes.
                await DailyUseSynchronizationRepository
                    .CreateOrUpdateBatchSynchronizationCodeMappings(
                    codeMappings);
            }

            // Reached only when every awaited call returned without throwing.
            return parentState.Success();
        }
    }
}
