/*
 * Fetches one batch of changes for the window between two timestamps from the remote
 * synchronization endpoint and applies it to the local store. The HTTP response is read into three
 * write builders (entities, pick lists and images). If all three are empty, the method returns
 * early with only the server's current time. Otherwise it marks the task for rescheduling and
 * opens an Autofac scope that holds a daily-use database context. It then runs a fixed sequence of
 * Execute calls, each pairing one change collection with one or more command factories resolved
 * from that scope. The result carries the device as read after all changes, the server time and a
 * device-structure flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Newtonsoft.Json;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.AccessControl.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Application.Workflows.Tasks;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Synchronization.Contracts.Requests;
using Eldatix.TorvaNia.Synchronization.Contracts.Responses;
using Eldatix.TorvaNia.Synchronization.Infrastructure;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Application.Contexts;
using Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Tasks
{
    internal sealed partial class SynchronizeChangesTask : AsyncWorkflowTask
    {
        /// <summary>
        /// Returns the current device (or null), the server's UTC time taken from the response, and
        /// a flag. The server time is returned even when nothing was applied. Callers get a null
        /// device both when the batch is empty and when neither the batch nor the local store knows
        /// a device. Any non-success response, or an unparsable lastSynchronizedVersion, ends the
        /// method with an exception before anything is applied.
        /// </summary>
        private async Task<(Device, DateTimeOffset?, bool)> SynchronizeChangesAsync(
            DateTimeOffset from,
            DateTimeOffset to,
            string lastSynchronizedVersion,
            CancellationToken cancellationToken)
        {
            // The builders are held as locals so that, after deserialization fills them through
            // their wrapping contexts, the code can test IsEmpty and read each entity collection
            // from them.
            SynchronizationDataTransferContext.WriteContextBuilder context;
            PickListsSynchronizationDataTransferContext.WriteContextBuilder pickListsContext;
            ImagesDataTransferContext.WriteContextBuilder imagesContext;
            // Assigned only once the database scope is open, because it needs the
            // ISystemEventService resolved from that scope. Every command factory below captures
            // it.
            StringBuilderLoggingContext loggingContext;
            // Returned unchanged on every path through this method.
            var deviceStructureChanged = false;

            // Both bounds are sent as UTC ticks (100-nanosecond units), so the caller's offset
            // does not matter. A one-hour window gives To − From = 36,000,000,000.
            var domainRequest = new GetDomainRequest
            {
                From = from.UtcTicks,
                To = to.UtcTicks
            };

            // The query string carries the tick values built above, so the window the server sees
            // is exactly from..to.
            string url = $"synchronization/dynamic/domain?From={domainRequest.From}&to={domainRequest.To}";
            // The last synchronized version travels with the authorized request, and the same
            // string later selects the deserialization format version. The response is disposed
            // when the whole method ends, including on the early returns.
            using (var response = await GetAuthorizedAsync(url, lastSynchronizedVersion).ConfigureAwait(false))
            {
                // Runs before anything is deserialized, so an error response never reaches the
                // builders and no local change is made.
                await EnsureSuccessStatusCodeAsync(response, cancellationToken).ConfigureAwait(false);

                context = new SynchronizationDataTransferContext.WriteContextBuilder();
                var synchronizationDataTransferContext = new SynchronizationDataTransferContext(context);

                pickListsContext = new PickListsSynchronizationDataTransferContext.WriteContextBuilder();
                var pickListsSynchronizationDataTransferContext = new PickListsSynchronizationDataTransferContext(pickListsContext);

                imagesContext = new ImagesDataTransferContext.WriteContextBuilder();
                var imagesDataTransferContext = new ImagesDataTransferContext(imagesContext);

                // The keys name the sections of the incoming data package. Deserialize routes each
                // section to the context registered under its name, which fills the matching
                // builder.
                var synchronizationContexts = new Dictionary<string, DataTransferContextBase>
                {
                    ["Entities"] = synchronizationDataTransferContext,
                    ["PickLists"] = pickListsSynchronizationDataTransferContext,
                    ["Images"] = imagesDataTransferContext
                };

                // Starts empty. Its values, including the server time read below, can only come
                // from Deserialize calling back into ReadJsonDataPackage.
                var domainResponse = new GetDomainResponse();
                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                {
                    // Version.Parse throws on a null or malformed version string, so a bad stored
                    // version stops the run here, after the HTTP call but before any local change.
                    synchronizationContexts.Deserialize(stream, Version.Parse(lastSynchronizedVersion), true, SynchronizationDataFormat.Json, domainResponse.ReadJsonDataPackage);
                }

                // The response and each context are written with their own string forms, giving a
                // per-run record of what arrived even when nothing is applied.
                _resultBuilder.AppendLineWithTime($"Received domain changes: {domainResponse}");

                _resultBuilder.AppendLineWithTime($"Received domain: {synchronizationDataTransferContext}");
                _resultBuilder.AppendLineWithTime($"Received pick lists: {pickListsSynchronizationDataTransferContext}");
                _resultBuilder.AppendLineWithTime($"Received thumbnails and images: {imagesDataTransferContext}");

                // The time comes from the server, not the local clock, so the next window can be
                // aligned to the server. For example, 1,500 milliseconds becomes 1.5 seconds after
                // the Unix epoch with offset zero.
                var utcNow = DateTimeOffset.FromUnixTimeMilliseconds(domainResponse.UtcNowUnixTimeMilliseconds);
                // Only when all three builders report empty is the batch skipped. A batch with
                // images alone still goes through the full apply path below.
                if (context.IsEmpty && pickListsContext.IsEmpty && imagesContext.IsEmpty)
                {
                    _resultBuilder.AppendLineWithTime("No changes to synchronize obtained from AP. Skipping processing.");
                    // Returns before _shouldReschedule is set, so an empty batch leaves that field
                    // as it was.
                    return (null, utcNow, false);
                }

                // Set before any change is applied, so the field stays true even if a later step
                // throws.
                _shouldReschedule = true;
                // Every service resolved below, and the database context, is disposed when this
                // scope ends. The factories receive their own scope argument, sco, to resolve
                // handlers.
                using (var scope = _lifetimeScopeProvider())
                {
                    ISystemEventService systemEventService = scope.Resolve<ISystemEventService>();
                    // The same context instance is handed to the commands that take dbContext
                    // directly (user keys matrix, assignable stocks, stock locations without
                    // inventory balance). Those commands therefore share one unit of work.
                    using (IDailyUseSynchronizationDbContext dbContext = scope.Resolve<IDailyUseSynchronizationDbContext>())
                    {
                        // Writes into the shared _resultBuilder, so handler messages interleave
                        // with the "Received ..." lines above in one log.
                        loggingContext = new StringBuilderLoggingContext(GetType().Name, _deviceId, _customerId, _resultBuilder, systemEventService);
                        // Read before any device change is applied. It feeds the missing-device
                        // check and the fallback choice below.
                        var device = GetCurrentDevice();
                        // The Execute calls are issued in the order written. Customer, user group,
                        // user, user key, restriction and settings changes are applied before the
                        // device check, so they take effect even when that check returns early.
                        Execute<CustomerSettingsView>(
                            context.Customers,
                            sco => new HandleCustomerSettingsViewChangesCommand(sco.Resolve<ICustomerSettingsViewChangedHandler>(), loggingContext));
                        Execute<UserGroupView>(
                            context.UserGroups,
                            sco => new HandleUserGroupViewChangesCommand(sco.Resolve<IUserGroupViewChangedHandler>(), loggingContext));
                        Execute<UserView>(
                            context.Users,
                            sco => new HandleUserViewChangesCommand(sco.Resolve<IUserViewChangedHandler>(), loggingContext));
                        // User keys take three commands. The first applies the key changes. The
                        // second updates the stock assignment matrix through dbContext. The third
                        // handles stock assignment through the change manager.
                        Execute<UserKey>(
                            context.UserKeys,
                            sco => new HandleUserKeyChangesCommand(sco.Resolve<IUserKeyChangedHandler>(), loggingContext),
                            sco => new HandleUserKeysStockAssignmentMatrixCommand(dbContext, sco.Resolve<IChangeManager>()),
                            sco => new HandleUserKeysStockAssignmentCommand(sco.Resolve<IChangeManager>()));
                        Execute<PickQuantityRestriction>(
                            context.PickQuantityRestrictions,
                            sco => new HandlePickQuantityRestrictionChangesCommand(sco.Resolve<IPickQuantityRestrictionChangedHandler>(), loggingContext));
                        Execute<TimePeriodQuantityRestriction>(
                            context.TimePeriodQuantityRestrictions,
                            sco => new HandleTimePeriodQuantityRestrictionChangesCommand(sco.Resolve<ITimePeriodQuantityRestrictionChangedHandler>(), loggingContext));
                        Execute<ShiftQuantityRestriction>(
                            context.ShiftQuantityRestrictions,
                            sco => new HandleShiftQuantityRestrictionChangesCommand(sco.Resolve<IShiftQuantityRestrictionChangedHandler>(), loggingContext));
                        // The two SettingsView types live in different namespaces (access control
                        // and stock), so each is fully qualified to pick the right handler.
                        Execute<Eldatix.TorvaNia.AccessControl.DailyUse.SettingsView>(
                            context.AccessControlSettings,
                            sco => new HandleAccessControlSettingsViewChangesCommand(sco.Resolve<ILoggableDtoChangedHandler<Eldatix.TorvaNia.AccessControl.DailyUse.SettingsView>>(), loggingContext));
                        Execute<Eldatix.TorvaNia.Stock.DailyUse.SettingsView>(
                            context.StockSettingsDataTransfers,
                            sco => new HandleStockSettingsViewChangesCommand(sco.Resolve<ILoggableDtoChangedHandler<Eldatix.TorvaNia.Stock.DailyUse.SettingsView>>(), loggingContext));

                        // Returns only when the batch has no device entries at all and no current
                        // device exists locally. Everything applied above stays applied, while all
                        // device, stock and item processing below is skipped.
                        if (!context.Devices.Any() && device == null)
                        {
                            loggingContext.LogNoDeviceInformationObtainedFromAp(_customerId, _deviceId);
                            return (device, utcNow, deviceStructureChanged);
                        }

                        // Checks the incoming batch only for live (non-deleted) device entries. A
                        // batch that holds only deleted devices leaves device untouched.
                        if (context.Devices.Any(x => !x.IsDeleted))
                        {
                            // A null device counts as deleted through the null-coalescing default.
                            // For example, with no current device and a batch of [deleted A, live
                            // B], device becomes B.
                            if (device?.IsDeleted ?? true)
                            {
                                device = context.Devices.First(x => !x.IsDeleted);
                            }
                        }

                        // Vendor settings are applied here. The same collection is run again
                        // further down, after items, with a different command.
                        Execute<VendorSettings>(
                            context.VendorSettings,
                            sco => new HandleVendorSettingsChangesCommand(sco.Resolve<IVendorSettingsChangedHandler>(), loggingContext));
                        Execute<ManufacturerSettings>(
                            context.ManufacturerSettings,
                            sco => new HandleManufacturerSettingsChangesCommand(sco.Resolve<IManufacturerSettingsChangedHandler>(), loggingContext));
                        Execute<CostAllocationSet>(
                            context.CostAllocationSets,
                            sco => new HandleCostAllocationSetChangesCommand(sco.Resolve<ICostAllocationSetChangedHandler>(), loggingContext));
                        // For stocks, the assignable stocks and locations command is listed before
                        // the stock change handler.
                        Execute<Eldatix.TorvaNia.Stock.Stock>(
                            context.Stocks,
                            sco => new HandleAssignableStocksAndLocationsChangesCommand(dbContext, sco.Resolve<IChangeManager>()),
                            sco => new HandleStockChangesCommand(sco.Resolve<IStockChangedHandler>(), loggingContext));
                        Execute<StockAcl>(
                            context.StockAcls,
                            sco => new HandleStockAclChangesCommand(sco.Resolve<IStockAclChangedHandler>(), loggingContext));
                        // Device changes run after stocks and stock ACLs. The follow-up commands
                        // handle assignable items and serialized item instances on the device
                        // through the change manager.
                        Execute<Device>(
                            context.Devices,
                            sco => new HandleDeviceChangesCommand(sco.Resolve<IDeviceChangedHandler>(), loggingContext),
                            sco => new HandleAssignableItemsCommand(sco.Resolve<IChangeManager>()),
                            sco => new HandleSerializedItemInstancesExistOnDeviceCommand(sco.Resolve<IChangeManager>()));
                        Execute<DeviceAcl>(
                            context.DeviceAcls,
                            sco => new HandleDeviceAclChangesCommand(sco.Resolve<IDeviceAclChangedHandler>(), loggingContext));
                        Execute<StorageDevice>(
                            context.StorageDevices,
                            sco => new HandleStorageDeviceChangesCommand(sco.Resolve<IStorageDeviceChangedHandler>(), loggingContext));
                        Execute<StorageDeviceAcl>(
                            context.StorageDeviceAcls,
                            sco => new HandleStorageDeviceAclChangesCommand(sco.Resolve<IStorageDeviceAclChangedHandler>(), loggingContext));
                        // Module changes are followed by a command that handles assignable items
                        // due to module changes.
                        Execute<StorageModule>(
                            context.StorageModules,
                            sco => new HandleStorageModuleChangesCommand(sco.Resolve<IStorageModuleChangedHandler>(), loggingContext),
                            sco => new HandleAssignableItemsDueToModuleChangesCommand(sco.Resolve<IChangeManager>()));
                        Execute<ItemCategory>(
                            context.ItemCategories,
                            sco => new HandleItemCategoryChangesCommand(sco.Resolve<IItemCategoryChangedHandler>(), loggingContext));
                        Execute<Item>(
                            context.Items,
                            sco => new HandleItemChangesCommand(sco.Resolve<IItemChangedHandler>(), loggingContext));
                        Execute<ItemAcl>(
                            context.ItemAcls,
                            sco => new HandleItemAclChangesCommand(sco.Resolve<IItemAclChangedHandler>(), loggingContext));
                        // This second pass over vendor settings comes after items and item ACLs
                        // and handles only container inventory items. It does not run the vendor
                        // settings handler again.
                        Execute<VendorSettings>(
                            context.VendorSettings,
                            sco => new HandleContainerInventoryItemsCommand(sco.Resolve<IChangeManager>()));
                        Execute<Document>(
                            context.Documents,
                            sco => new HandleDocumentChangesCommand(sco.Resolve<IDocumentChangedHandler>(), loggingContext));
                        // The Select is deferred, so the IDs are enumerated whenever the removal
                        // command walks them. A null collection yields an empty array rather than
                        // a null sequence.
                        var itemDeviceAssignmentIds = context
                            .ItemDeviceAssignments?
                            .Select(x => x.Id) ?? Array.Empty<string>();
                        // The removal command receives the full set of incoming assignment IDs
                        // instead of the logging context. Scan and container inventory follow-ups
                        // come after it.
                        Execute<ItemDeviceAssignment>(
                            context.ItemDeviceAssignments,
                            sco => new HandleItemDeviceAssignmentRemovedChangesCommand(sco.Resolve<IChangeManager>(), itemDeviceAssignmentIds),
                            sco => new HandleItemDeviceAssignmentChangedAddScanCommand(sco.Resolve<IChangeManager>()),
                            sco => new HandleItemRelatedContainerInventoryItemsCommand(sco.Resolve<IChangeManager>()));
                        // Stock locations are applied after item assignments. The second command
                        // works through dbContext on locations without inventory balance.
                        Execute<StockLocation>(
                            context.StockLocations,
                            sco => new HandleStockLocationChangesCommand(sco.Resolve<IStockLocationChangedHandler>(), loggingContext),
                            sco => new HandleStockLocationsWithoutInventoryBalanceCommand(dbContext, sco.Resolve<IChangeManager>()));
                        // Built the same way as the device assignment IDs: deferred, with an empty
                        // fallback when the collection is null.
                        var itemLocationAssignmentIds = context
                            .ItemLocationAssignments?
                            .Select(x => x.Id) ?? Array.Empty<string>();
                        // Unlike most handlers here, the location assignment change command gets
                        // the ID list rather than the logging context.
                        Execute<ItemLocationAssignment>(
                            context.ItemLocationAssignments,
                            sco => new HandleItemLocationAssignmentChangesCommand(sco.Resolve<IItemLocationAssignmentChangedHandler>(), itemLocationAssignmentIds),
                            sco => new HandleItemLocationAssignmentChangedAddScanCommand(sco.Resolve<IChangeManager>()),
                            sco => new HandleItemLocationAssignmentChangedContainerInventoryItemCommand(sco.Resolve<IChangeManager>()));
                        // Serialized item changes are followed by commands for assignable item
                        // documents and for items no longer assigned.
                        Execute<SerializedItemInstance>(
                            context.SerializedItems,
                            sco => new HandleSerializedItemInstanceChangesCommand(sco.Resolve<ISerializedItemInstanceChangedHandler>(), loggingContext),
                            sco => new HandleAssignableItemDocumentsCommand(sco.Resolve<IChangeManager>()),
                            sco => new HandleItemsNoLongerAssigned(sco.Resolve<IChangeManager>()));
                        Execute<SerializedItemDocument>(
                            context.SerializedItemDocuments,
                            sco => new HandleSerializedItemDocumentChangesCommand(sco.Resolve<ISerializedItemDocumentChangedHandler>(), loggingContext));
                        Execute<SerializedItemInstanceComment>(
                            context.SerializedItemComments,
                            sco => new HandleSerializedItemCommentChangesCommand(sco.Resolve<ISerializedItemCommentChangedHandler>(), loggingContext));
                        Execute<SparePartRelation>(
                            context.SparePartRelations,
                            sco => new HandleSparePartRelationChangesCommand(sco.Resolve<ISparePartRelationChangedHandler>(), loggingContext));
                        Execute<ItemActionList>(
                            context.ItemActionLists,
                            sco => new HandleItemActionListChangesCommand(sco.Resolve<IItemActionListChangedHandler>(), loggingContext),
                            sco => new HandleActionListsAndTasksCommand(sco.Resolve<IChangeManager>()),
                            sco => new HandleContainerActionItems(sco.Resolve<IChangeManager>()));
                        Execute<ItemActionListAcl>(
                            context.ItemActionListAcls,
                            sco => new HandleItemActionListAclChangesCommand(sco.Resolve<IItemActionListAclChangedHandler>(), loggingContext),
                            sco => new HandleContainerTasksCommand(sco.Resolve<IChangeManager>()));
                        // Deferred as well, with an empty array when ItemActions is null, for the
                        // action change command below.
                        var actionIds = context
                            .ItemActions?
                            .Select(x => x.Id) ?? Array.Empty<string>();
                        // Actions have four commands in this order: the change handler (given the
                        // action IDs), add-scan, action containers, and items from open actions.
                        Execute<ItemAction>(
                            context.ItemActions,
                            sco => new HandleItemActionChangesCommand(sco.Resolve<IItemActionChangedHandler>(), actionIds),
                            sco => new HandleItemActionChangedAddScanCommand(sco.Resolve<IChangeManager>()),
                            sco => new HandleActionsContainersCommand(sco.Resolve<IChangeManager>()),
                            sco => new HandleItemsFromOpenActionsCommand(sco.Resolve<IChangeManager>()));
                        Execute<EntityPermission>(
                            context.EntityPermissions,
                            sco => new HandleEntityPermissionChangesCommand(sco.Resolve<IEntityPermissionChangedHandler>(), loggingContext));
                        Execute<ShopFloorPrivileges>(
                            context.SfiPrivileges,
                            sco => new HandleSfiPrivilegeChangesCommand(sco.Resolve<ISfiPrivilegeChangedHandler>(), loggingContext));
                        Execute<CostAllocationLevelType>(
                            context.CostAllocationLevelTypes,
                            sco => new HandleCostAllocationLevelTypeChangesCommand(sco.Resolve<ICostAllocationLevelTypeChangedHandler>(), loggingContext));
                        Execute<CostAllocationLevel>(
                            context.CostAllocationLevels,
                            sco => new HandleCostAllocationLevelChangesCommand(sco.Resolve<ICostAllocationLevelChangedHandler>(), loggingContext));
                        Execute<CostAllocationDefinition>(
                            context.CostAllocationDefinitions,
                            sco => new HandleCostAllocationDefinitionChangesCommand(sco.Resolve<ICostAllocationDefinitionChangedHandler>(), loggingContext));
                        Execute<CostAllocationInstance>(
                            context.CostAllocationInstances,
                            sco => new HandleCostAllocationInstanceChangesCommand(sco.Resolve<ICostAllocationInstanceChangedHandler>(), loggingContext));
                        Execute<CostAllocationStructure>(
                            context.CostAllocationStructures,
                            sco => new HandleCostAllocationStructureChangesCommand(sco.Resolve<ICostAllocationStructureChangedHandler>(), loggingContext));
                        Execute<ItemNotification>(
                            context.ItemNotifications,
                            sco => new HandleItemNotificationChangesCommand(sco.Resolve<IItemNotificationChangedHandler>(), loggingContext));
                        // Code entity changes are followed by location label handling through the
                        // change manager.
                        Execute<CodeEntity>(
                            context.CodeEntities,
                            sco => new HandleCodeEntityChangesCommand(sco.Resolve<ICodeEntityChangedHandler>(), loggingContext),
                            sco => new HandleLocationLabelsChangesCommand(sco.Resolve<IChangeManager>()));
                        Execute<TranslationEntry>(
                            context.TranslationEntries,
                            sco => new HandleTranslationEntryChangesCommand(sco.Resolve<ITranslationEntryChangedHandler>(), loggingContext));
                        Execute<ItemTranslation>(
                            context.ItemTranslations,
                            sco => new HandleItemTranslationChangesCommand(sco.Resolve<IItemTranslationChangedHandler>(), loggingContext));
                        Execute<AssemblyItemRelation>(
                            context.AssemblyItemRelations,
                            sco => new HandleAssemblyItemRelationChangesCommand(sco.Resolve<IAssemblyItemRelationChangedHandler>(), loggingContext));
                        // Pick lists and their user, user group, item and CA relations are read
                        // from the pick list builder, not the entity builder.
                        Execute<PickList>(
                            pickListsContext.PickLists,
                            sco => new HandlePickListChangesCommand(sco.Resolve<IPickListChangedHandler>(), loggingContext));

                        Execute<PickListItemRelation>(
                            pickListsContext.ItemRelations,
                            sco => new HandlePickListItemRelationChangesCommand(sco.Resolve<IPickListItemRelationChangedHandler>(), loggingContext));
                        Execute<PickListCARelation>(
                            pickListsContext.CARelations,
                            sco => new HandlePickListCARelationChangesCommand(sco.Resolve<IPickListCARelationChangedHandler>(), loggingContext));
                        Execute<PickListUserRelation>(
                            pickListsContext.UserRelations,
                            sco => new HandlePickListUserRelationChangesCommand(sco.Resolve<IPickListUserRelationChangedHandler>(), loggingContext));
                        Execute<PickListUserGroupRelation>(
                            pickListsContext.UserGroupRelations,
                            sco => new HandlePickListUserGroupRelationChangesCommand(sco.Resolve<IPickListUserGroupRelationChangedHandler>(), loggingContext));
                        // Picks, pick cost allocations and returned quantities come from the main
                        // entity builder, after all pick list data.
                        Execute<Pick>(
                            context.Picks,
                            sco => new HandlePickChangesCommand(sco.Resolve<IPickChangeHandler>(), loggingContext));
                        Execute<PickCostAllocation>(
                            context.PickCostAllocations,
                            sco => new HandlePickCostAllocationChangesCommand(sco.Resolve<IPickCostAllocationChangedHandler>(), loggingContext));
                        Execute<ReturnedQuantity>(
                            context.ReturnedQuantities,
                            sco => new HandleReturnedQuantityChangesCommand(sco.Resolve<IReturnedQuantityChangedHandler>(), loggingContext));
                        Execute<CustomField>(
                            context.CustomFields,
                            sco => new HandleCustomFieldChangesCommand(sco.Resolve<ICustomFieldChangedHandler>(), loggingContext));
                        Execute<CustomFieldListItem>(
                            context.CustomFieldListItems,
                            sco => new HandleCustomFieldListItemChangesCommand(sco.Resolve<ICustomFieldListItemChangedHandler>(), loggingContext));
                        // Item, stock and serialized item custom field values all resolve the same
                        // IEntityCustomFieldValueChangedHandler, each wrapped in a different
                        // command.
                        Execute<ItemCustomFieldValue>(
                            context.ItemCustomFieldValues,
                            sco => new HandleItemCustomFieldValueChangesCommand(sco.Resolve<IEntityCustomFieldValueChangedHandler>(), loggingContext));
                        Execute<StockCustomFieldValue>(
                            context.StockCustomFieldValues,
                            sco => new HandleStockCustomFieldValueChangesCommand(sco.Resolve<IEntityCustomFieldValueChangedHandler>(), loggingContext));
                        Execute<SerializedItemInstanceCustomFieldValue>(
                            context.SerializedItemInstanceCustomFieldValues,
                            sco => new HandleSerializedItemInstanceCustomFieldValueChangesCommand(sco.Resolve<IEntityCustomFieldValueChangedHandler>(), loggingContext));
                        // Thumbnails and item images come from the images builder and are applied
                        // last, after all entity and pick data.
                        Execute<EntityThumbnail>(imagesContext.EntityThumbnails,
                            sco => new HandleEntityThumbnailChangesCommand(sco.Resolve<IEntityThumbnailChangedHandler>(), loggingContext));
                        Execute<ItemImage>(imagesContext.ItemImages,
                            sco => new HandleItemImageChangesCommand(sco.Resolve<IItemImageChangedHandler>(), loggingContext));

                        // Read again after all changes are applied, so the returned device
                        // reflects this batch rather than the fallback chosen earlier.
                        device = GetCurrentDevice();

                        // Returned from inside both usings, so the database context and the scope
                        // are disposed before the caller receives the result.
                        return (device, utcNow, deviceStructureChanged);
                    }
                }
            }
        }
    }
}
