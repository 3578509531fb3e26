/*
 * Runs one server-side synchronization pass for a single customer and device, using the storage
 * values and queries reached through _retriever and queuing follow-up work on _executor. A
 * validity check is queued first, and the pass ends early if that check produces a successor.
 * Otherwise a write context is built inside a fresh lifetime scope, filled with updates, and
 * applied through two PerformChanges calls. The collected data is then serialized, thumbnails and
 * attachments are handled, and log entries built from the context's final contents are written. At
 * the end the workflow state records an OK status with the success marker type name.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Tasks
{
	using Application.Workflows.Tasks;
	using AccessControl;
	using AccessControl.DailyUse;
	using Autofac;
	using Commands;
	using Configuration;
	using Domain.Model;
	using Domain.Model.AccessControl;
	using HttpRequests;
	using Infrastructure.Contracts.Storage;
	using Infrastructure.Serialization;
	using Infrastructure.SqlServer;
	using Infrastructure.Storage;
	using Notifications.Client.Contracts;
	using TorvaNia.Synchronization.Infrastructure;
	using TorvaNia.Workflows.Commands;
	using Stock;
	using Stock.DailyUse;
	using Stock.DailyUse.Data.Contexts;
	using Stock.DailyUse.Synchronization;
	using Stock.DailyUse.Synchronization.Queries;
	using Stock.ImportExport.Lookups;
	using Stock.Infrastructure;
	using Stock.Infrastructure.Contracts;
	using Stock.Lookups;
	using Stock.Security;
	using Stock.Services.Contracts.Commands;
	using Stock.Services.Contracts.Queries;
	using Storage.Contracts.Services;
	using Synchronization;
	using Synchronization.Commands;
	using Synchronization.Contexts;
	using Synchronization.Contracts.Commands;
	using Synchronization.Infrastructure.Contracts.Queries;
	using Synchronization.Model;
	using Synchronization.Contracts;
	using Synchronization.Contracts.Queries;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Web.Http;

	internal sealed partial class SynchronizeChangesTask : AsyncWorkflowTask
	{
		/// <summary>
		/// Each await on GetOrAddSuccessor below queues or reuses a successor step, so the order of
		/// those calls is the order the follow-up steps are registered in. A success status reaches
		/// _state only if the method runs past the early return and out of the using block.
		/// </summary>
		public override async Task ExecuteWorkflow(CancellationToken cancellationToken)
		{
			// Used as the lower bound for both the SFI change query and the picks query in the
			// validity check, so both are measured from the same point.
			var sfiFrom = _retriever.Storage.Get<DateTimeOffset>(WorkflowContextRetriever.SfiFrom);

			// Every argument is evaluated before the check is queued, so the three queries run
			// even when the check then stops the pass. A non-null successor ends the pass right
			// away.
			if (await _executor.GetOrAddSuccessor(
				new DailyUseCheckSynchronizationValidityCommand(
					_customerId,
					_deviceId,
					null,
					_retriever.Storage.Filter(WorkflowContextRetriever.SfiServerId),
					_retriever.Execute(new SfiChangesQuery(sfiFrom), cancellationToken).ConvertToDeviceSynchronizationResult(),
					_retriever.Execute(new PicksQuery(sfiFrom), cancellationToken).ConvertToDeviceSynchronizationResult(),
					_retriever.Execute(new LastItemHealthNotificationCreationTimeQuery(_customerId), cancellationToken).ConvertToDeviceSynchronizationResult(),
					_logSessionId
				)
			) != null)
			{
				// Leaving here skips the whole synchronization and also the StoreError call at the
				// end of the method, so no OK status is recorded for this pass.
				return;
			}

			// Key under which _logSessionId is attached to loggingContext, so every entry written
			// through it carries this session id.
			const string SynchronizationProcessContext = "SynchronizationProcess";

			// Everything resolved from this scope, including the notifications client factory and
			// the services held by the write context, is only usable until the using block ends.
			using (var scope = _lifetimeScopeProvider())
			{
				// Deferred so the provider is resolved only when a verification command calls the
				// delegate; calling it after the scope is disposed would fail.
				Func<IDailyUseNotificationClient> getNotificationsClient = () => scope.Resolve<IDailyUseNotificationClientProvider>().Get();

				// The two limits and all services for the write context are fixed here, and the
				// context is shared by every later step in this block, including the serialization
				// and attachment successors.
				var context = new SynchronizationDataTransferContext.WriteContextBuilder(
					_getItemOperationInstanceCountLimit, _getSerializedItemInstanceBatchResultsCountLimit,
					scope.Resolve<IMediaLibraryFilesParser>(), scope.Resolve<IMediaLibraryService>(),
					scope.Resolve<IMemoryStreamProvider>(), scope.Resolve<IStreamReader>(), scope.Resolve<IMediaLibraryStorageResolver>(),
					scope.Resolve<IFileProvider>()
				);

				// The factory gives a new logging context, and WithProperty tags it with the
				// session id. This instance is then passed to nearly every command and log call
				// below.
				var loggingContext = (scope.Resolve<Func<StringBuilderLoggingContext>>())().WithProperty(SynchronizationProcessContext, _logSessionId);

				// Captured by the StorageDeviceStructureChanges action and read by the stock
				// location filters below. The filters read it only when their sequences are
				// enumerated, so its value at that moment decides where the locations go.
				var deviceStructureChanged = false;

				// The device settings are projected lazily from context.Devices, so the command
				// sees whatever the context holds when it enumerates them. That happens before any
				// updates are applied.
				_retriever.Execute(
					new VerifySynchronizationCommand(getNotificationsClient, _customerId, _deviceId, context.Devices.Select(device => device.DeviceSettings), loggingContext),
					cancellationToken
				);

				// Same check as above, this time for the storage devices, with the same client
				// factory and logging context.
				_retriever.Execute(
					new VerifySynchronizationCommand(getNotificationsClient, _customerId, _deviceId, context.StorageDevices, loggingContext),
					cancellationToken
				);

				// The projection to Id is deferred, and each Contains call in the assignment
				// filters below walks this sequence again. These ids decide whether an assignment
				// goes to the "All" set or the delta set.
				var itemDeviceAssignmentIds = _retriever.Execute(new DailyUseItemDeviceAssignmentIdsQuery(_customerId, _defaultLanguage), cancellationToken)
					.Select(itemIds => itemIds.Id);

				// Ids used to split item location assignments between ItemLocationAssignments and
				// AllItemLocationAssignments.
				var itemLocationAssignmentIds = _retriever.Execute(new DailyUseItemLocationAssignmentIdsQuery(_customerId), cancellationToken)
					.Select(itemIds => itemIds.Id);

				// Ids used to pick the action lists, their ACLs and the actions that go to the
				// "All" sets below.
				var actionIds = _retriever.Execute(new DailyUseActionIdsQuery(_customerId), cancellationToken)
					.Select(itemIds => itemIds.Id);

				var pickListsContext = new PickListsSynchronizationDataTransferContext.WriteContextBuilder();

				var imagesContext = new ImagesDataTransferContext.WriteContextBuilder();

				// Existing image sources are queried only if PerformUpdates calls the delegate,
				// and they are read through _retriever rather than the scope.
				context.PerformUpdates(
					existingImageSources: () => (_retriever.Execute(new DailyUseExistingImageSourcesQuery(), cancellationToken))
				);

				// Each member is a delegate, so the context is read when PerformChanges calls it,
				// not when this object is built. Several entities are split into complementary
				// pairs by one predicate: non-warehouse stocks go to Stocks and warehouse stocks
				// to AllStocks. For item device assignments with ids {5, 7} and assignments 5, 6
				// and 7, assignment 6 goes to ItemDeviceAssignments and 5 and 7 go to
				// AllItemDeviceAssignments. When deviceStructureChanged is true at enumeration,
				// every stock location goes to AllStockLocations and none to StockLocations. Items
				// differs from the rest: it takes the lifetime scope it is given and builds a
				// command that resolves its database context from that scope. The three action
				// collections are copied with ToList, so later changes to the context do not show
				// in them. Cost allocation instances are ordered by InternalParentId, then Id, so
				// (1,4), (2,9), (1,3) become (1,3), (1,4), (2,9).
				await context.PerformChanges(
					asyncChanges: new
					{
						CustomerSettings = (Func<IEnumerable<CustomerSettingsView>>)(() => context.Customers.DeletedFirst()),
						UserGroups = (Func<IEnumerable<UserGroupView>>)(() => context.UserGroups.DeletedFirst()),
						Users = (Func<IEnumerable<UserView>>)(() => context.Users.DeletedFirst()),
						UserKeys = (Func<IEnumerable<UserKey>>)(() => context.UserKeys.DeletedFirst()),
						ExistingUserKeys = (Func<IEnumerable<UserKey>>)(() => context.UserKeys),
						AllUsers = (Func<IEnumerable<UserView>>)(() => context.Users),
						PickQuantityRestrictions = (Func<IEnumerable<PickQuantityRestriction>>)(() => context.PickQuantityRestrictions.DeletedFirst()),
						TimePeriodQuantityRestrictions = (Func<IEnumerable<TimePeriodQuantityRestriction>>)(() => context.TimePeriodQuantityRestrictions.DeletedFirst()),
						ShiftQuantityRestrictions = (Func<IEnumerable<ShiftQuantityRestriction>>)(() => context.ShiftQuantityRestrictions.DeletedFirst()),
						AccessControlSettings = (Func<IEnumerable<TorvaNia.AccessControl.DailyUse.SettingsView>>)(() => context.AccessControlSettings),
						StockSettings = (Func<IEnumerable<TorvaNia.Stock.DailyUse.SettingsView>>)(() => context.StockSettingsDataTransfers),
						VendorSettings = (Func<IEnumerable<TorvaNia.Stock.DailyUse.VendorSettings>>)(() => context.VendorSettings.DeletedFirst()),
						ManufacturerSettings = (Func<IEnumerable<TorvaNia.Stock.DailyUse.ManufacturerSettings>>)(() => context.ManufacturerSettings.DeletedFirst()),
						CostAllocationSets = (Func<IEnumerable<CostAllocationSet>>)(() => context.CostAllocationSets.DeletedFirst()),
						Stocks = (Func<IEnumerable<Stock>>)(() => context.Stocks.Where(s => s.Type != StockType.Warehouse)),
						AllStocks = (Func<IEnumerable<Stock>>)(() => context.Stocks.Where(s => s.Type == StockType.Warehouse)),
						StockAcls = (Func<IEnumerable<StockAcl>>)(() => context.StockAcls.DeletedFirst()),
						Devices = (Func<IEnumerable<Device>>)(() => context.Devices.DeletedFirst()),
						DeviceSettings = (Func<IEnumerable<DeviceSettings>>)(() => context.Devices.Select(device => device.DeviceSettings).DeletedFirst()),
						DeviceInformation = (Func<IEnumerable<DeviceInformation>>)(() => context.Devices.Select(device => device.DeviceInformation).DeletedFirst()),
						DeviceAcls = (Func<IEnumerable<DeviceAcl>>)(() => context.DeviceAcls.DeletedFirst()),
						StorageDevices = (Func<IEnumerable<StorageDevice>>)(() => context.StorageDevices.DeletedFirst()),
						StorageDeviceStructureChanges = (Action)(() => { deviceStructureChanged = true; }),
						StorageDeviceAcls = (Func<IEnumerable<StorageDeviceAcl>>)(() => context.StorageDeviceAcls.DeletedFirst()),
						StorageModules = (Func<IEnumerable<StorageModule>>)(() => context.StorageModules.DeletedFirst()),
						AllStorageModules = (Func<IEnumerable<StorageModule>>)(() => context.StorageModules),
						ItemCategories = (Func<IEnumerable<ItemCategory>>)(() => context.ItemCategories),
						Items = (Func<ILifetimeScope, SuccessorHandlerCommand>)(lifetimeScope => new StoreItemsToDatabaseCommand(
							() => lifetimeScope.Resolve<IDailyUseSynchronizationDbContext>(),
							() => context.Items.DeletedFirst(),
							loggingContext,
							_customerId,
							_deviceId
						)),
						ItemAcls = (Func<IEnumerable<ItemAcl>>)(() => context.ItemAcls.DeletedFirst()),
						ItemVendorSettings = (Func<IEnumerable<TorvaNia.Stock.DailyUse.VendorSettings>>)(() => context.VendorSettings.DeletedFirst()),
						ItemManufacturerSettings = (Func<IEnumerable<TorvaNia.Stock.DailyUse.ManufacturerSettings>>)(() => context.ManufacturerSettings.DeletedFirst()),
						Documents = (Func<IEnumerable<Document>>)(() => context.Documents.DeletedFirst()),
						ItemDeviceAssignments = (Func<IEnumerable<ItemDeviceAssignment>>)(() => context.ItemDeviceAssignments
							.Where(assignment => !itemDeviceAssignmentIds.Contains(assignment.Id))
							.DeletedFirst()),
						AllItemDeviceAssignments = (Func<IEnumerable<ItemDeviceAssignment>>)(() => context.ItemDeviceAssignments.Where(assignment => itemDeviceAssignmentIds.Contains(assignment.Id))),
						StockLocations = (Func<IEnumerable<StockLocation>>)(() => context.StockLocations.Where(location => !deviceStructureChanged).DeletedFirst()),
						AllStockLocations = (Func<IEnumerable<StockLocation>>)(() => context.StockLocations.Where(location => deviceStructureChanged)),
						ItemLocationAssignments = (Func<IEnumerable<ItemLocationAssignment>>)(() => context.ItemLocationAssignments
							.Where(assignment => !itemLocationAssignmentIds.Contains(assignment.Id))
							.DeletedFirst()),
						AllItemLocationAssignments = (Func<IEnumerable<ItemLocationAssignment>>)(() => context.ItemLocationAssignments
							.Where(assignment => itemLocationAssignmentIds.Contains(assignment.Id))),
						SerializedItemInstances = (Func<IEnumerable<SerializedItemInstance>>)(() => context.SerializedItemInstances),
						SyncSerializedItemInstances = (Func<IEnumerable<SerializedItemInstance>>)(() => context.SerializedItemInstances.DeletedFirst()),
						SerializedItemInstanceDocuments = (Func<IEnumerable<SerializedItemDocument>>)(() => context.SerializedItemDocuments),
						SerializedItemInstanceComments = (Func<IEnumerable<SerializedItemInstanceComment>>)(() => context.SerializedItemInstanceComments),
						SparePartRelations = (Func<IEnumerable<SparePartRelation>>)(() => context.SparePartRelations.DeletedFirst()),
						ItemActionLists = (Func<IReadOnlyCollection<ItemActionList>>)(() => context.ActionLists.DeletedFirst().ToList()),
						AllItemActionLists = (Func<IEnumerable<ItemActionList>>)(() => context.ActionLists.Where(q => actionIds.Contains(q.Id))),
						DeltaItemActionLists = (Func<IEnumerable<ItemActionList>>)(() => context.ActionLists),
						ItemActionListAcls = (Func<IReadOnlyCollection<ItemActionListAcl>>)(() => context.ActionListAcls.DeletedFirst().ToList()),
						AllItemActionListAcls = (Func<IEnumerable<ItemActionListAcl>>)(() => context.ActionListAcls.Where(acl => actionIds.Contains(acl.ItemActionListId))),
						Actions = (Func<IReadOnlyCollection<ItemAction>>)(() => context.Actions.DeletedFirst().ToList()),
						AllActions = (Func<IEnumerable<ItemAction>>)(() => context.Actions.Where(action => actionIds.Contains(action.Id))),
						ShopFloorPrivileges = (Func<IEnumerable<EntityPermission>>)(() => context.EntityPermission.DeletedFirst()),
						AccessControlShopFloorPrivileges = (Func<IEnumerable<ShopFloorPrivileges>>)(() => context.AccessControlShopFloorPrivileges.DeletedFirst()),
						CostAllocationLevelTypes = (Func<IEnumerable<CostAllocationLevelType>>)(() => context.CostAllocationLevelTypes.DeletedFirst()),
						CostAllocationLevels = (Func<IEnumerable<CostAllocationLevel>>)(() => context.CostAllocationLevels.DeletedFirst()),
						CostAllocationDefinitions = (Func<IEnumerable<CostAllocationDefinition>>)(() => context.CostAllocationDefinitions.DeletedFirst()),
						CostAllocationInstances = (Func<IEnumerable<CostAllocationInstance>>)(() => context.CostAllocationInstances.OrderBy(instance => instance.InternalParentId).ThenBy(instance => instance.Id)),
						CostAllocationStructures = (Func<IEnumerable<CostAllocationStructure>>)(() => context.CostAllocationStructures.DeletedFirst()),
						ItemNotifications = (Func<IEnumerable<ItemNotification>>)(() => context.ItemNotifications.DeletedFirst()),
						CodeEntities = (Func<IEnumerable<CodeEntity>>)(() => context.CodeEntities.DeletedFirst()),
						CodeEntityTypes = (Func<IEnumerable<CodeEntity>>)(() => context.CodeEntityTypes.DeletedFirst()),
						TranslationEntries = (Func<IEnumerable<TranslationEntry>>)(() => context.TranslationEntries),
						ItemTranslations = (Func<IEnumerable<ItemTranslation>>)(() => context.ItemTranslations),
						AssemblyItemRelations = (Func<IEnumerable<AssemblyItemRelation>>)(() => context.AssemblyItemRelations.DeletedFirst()),
						PickLists = (Func<IEnumerable<PickList>>)(() => context.PickLists.DeletedFirst()),
						PickListItemRelations = (Func<IEnumerable<PickListItemRelation>>)(() => context.PickListItemRelations.DeletedFirst()),
						PickListCARelations = (Func<IEnumerable<PickListCARelation>>)(() => context.PickListCARelations.DeletedFirst()),
						PickListUserRelations = (Func<IEnumerable<PickListUserRelation>>)(() => context.PickListUserRelations.DeletedFirst()),
						PickListUserGroupRelations = (Func<IEnumerable<PickListUserGroupRelation>>)(() => context.PickListUserGroupRelations.DeletedFirst()),
						DailyUsePicks = (Func<IEnumerable<TorvaNia.Stock.DailyUse.Pick>>)(() => context.DailyUsePicks.DeletedFirst()),
						DailyUsePickCostAllocations = (Func<IEnumerable<PickCostAllocation>>)(() => context.DailyUsePickCostAllocations.DeletedFirst()),
						DailyUseReturnedQuantities = (Func<IEnumerable<ReturnedQuantity>>)(() => context.DailyUseReturnedQuantities.DeletedFirst()),
						CustomFields = (Func<IEnumerable<CustomField>>)(() => context.CustomFields.DeletedFirst()),
						CustomFieldListItems = (Func<IEnumerable<CustomFieldListItem>>)(() => context.CustomFieldListItems.DeletedFirst()),
						ItemCustomFieldValues = (Func<IEnumerable<ItemCustomFieldValue>>)(() => context.ItemCustomFieldValues.DeletedFirst()),
						StockCustomFieldValues = (Func<IEnumerable<StockCustomFieldValue>>)(() => context.StockCustomFieldValues.DeletedFirst()),
						SerializedItemInstanceCustomFieldValues = (Func<IEnumerable<SerializedItemInstanceCustomFieldValue>>)(() => context.SerializedItemInstanceCustomFieldValues.DeletedFirst()),
						EntityThumbnails = (Func<IEnumerable<EntityThumbnail>>)(() => context.EntityThumbnails.DeletedFirst()),
						ItemImages = (Func<IEnumerable<ItemImage>>)(() => context.ItemImages.DeletedFirst()),
					}
				);

				// This read-only view is built after the first PerformChanges, so its delegates
				// see the context as those changes left it.
				var entitiesContext = new SfiSynchronizationDataTransferContext.ReadOnlyContextBuilder();

				// Only user keys with at least one UserKeyUses entry are passed on. Each
				// restriction kind is kept only if some linked device has a StockId equal to
				// _customerId.
				entitiesContext.PerformUpdates(
					customers: (() => context.Customers),
					devices: (() => context.Devices),
					userGroups: (() => context.UserGroups),
					users: (() => context.Users),
					userKeys: (() => context.UserKeys.Where(key => key.UserKeyUses.Any())),
					settings: (() => context.AccessControlSettings),
					pickQuantityRestrictions: (() =>
						context.PickQuantityRestrictions.Where(restriction => restriction.PickQuantityRestrictionDevices
							.Select(link => link.Device.StockId).Contains(_customerId))),
					timePeriodQuantityRestrictions: (() =>
						context.TimePeriodQuantityRestrictions.Where(restriction => restriction.TimePeriodQuantityRestrictionDevices
							.Select(link => link.Device.StockId).Contains(_customerId))),
					shiftQuantityRestrictions: (() =>
						context.ShiftQuantityRestrictions.Where(restriction => restriction.ShiftQuantityRestrictionDevices
							.Select(link => link.Device.StockId).Contains(_customerId)))
				);

				#region Create log record for every created pick

				// A separate logging context without the session property, used only for the pick
				// records below.
				var picksLoggingContext = (scope.Resolve<Func<StringBuilderLoggingContext>>())();

				// Distinct compares the anonymous pairs by value, so pick list item relations that
				// share the same pick list and item action quantity give one record. User is null
				// when the pick list has no UserQuantityRestriction, and otherwise holds its
				// UserId. The priority is looked up in the logging context with a key built from
				// the log priority prefix and the Information lookup value.
				DiagnosticLogVerboseCommand.LogVerbose(
					_retriever,
					collection: context.PickListItemRelations
						.Select(pickListItemRelation => new
						{
							pickList = pickListItemRelation.PickList,
							itemActionQuantity = pickListItemRelation.ItemActionQuantity
						})
						.Distinct()
						.Select(info => new
						{
							ApplicationLogRecordTypeId = 2,
							ApplicationLogRecordPriority = picksLoggingContext[Keys.LogPriorityLogKey + Lookups.ApplicationLogRecordPriorityApplicationLogRecordPriority.Information],
							ApplicationLogRecordCategory = TorvaNia.Stock.Lookups.StockApplicationLogRecordCategory.InfoSfi,
							ApplicationLogRecordSource = TorvaNia.Stock.Lookups.StockApplicationLogRecordSource.StockApplication,
							CreatedApplicationLogRecord = "SynchronizeChanges: Creating pick",
							PickId = info.pickList.Id,
							info.pickList.Number,
							info.itemActionQuantity.ItemAction.Item.ItemNumber,
							User = info.pickList.UserQuantityRestriction == default(UserQuantityRestriction)
								? default(string)
								: info.pickList.UserQuantityRestriction.UserId,
							info.pickList.CreatedTime
						})
						.DeletedFirst(),
					loggingContext: picksLoggingContext
				);

				#endregion

				#region Confirm the activation of the previously activated user keys

				// Runs as a second PerformChanges after the main one, so it only sees user keys
				// whose status is still ActivationSent at that point.
				await context.PerformChanges(
					asyncChanges: new
					{
						ConfirmActivation = (Func<IEnumerable<UserKey>>)(() =>
							context.UserKeys.Where(userKey => userKey.Status == UserKeyStatus.ActivationSent)),
					}
				);

				#endregion

				// Property name under which the parent id of each grouped log entry is recorded.
				const string ParentIdLoggingContext = "parentId";

				// Kept for the SynchronizeDataCommand queued below, which serializes the context
				// with these settings.
				var serializeSettings = EntityFrameworkJsonSerializationSettingsProvider.Instance.Get();

				// The first element carries the summary message, and its additional properties
				// join many log context collections. After it comes one named group per entity
				// kind. Cost allocations are summed per parent before logging: allocations for
				// item action 10 costing 2.5 and 1.5 give one entry {ItemActionId 10, Value 4.0},
				// and pick cost allocations are summed per PickId the same way. Serialized item
				// instances appear twice under SerializedItemsVisibilityUpdated: the ones with
				// AllowInternalUse set in the summary's properties, and the ones with
				// AllowExternalUse set in the "Synchronized entities" group.
				DiagnosticLogVerboseCommand.LogVerbose(
					_retriever,
					collection: new[]
					{
						new { 
							// Marks that all changes have been prepared; everything after this
							// point serializes, stores, uploads or logs them.
							Message = "SynchronizeChanges: Performing server changes: finished preparing changes",
							messageAdditionalProperties = Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.Devices,
								loggingContext
							).Concat(
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.ActionCostAllocations.GroupBy(
									allocation => allocation.ItemActionId,
									(itemActionId, collection) => new { ItemActionId = itemActionId, Value = collection.Sum(allocation => allocation.Cost) }
								),
								loggingContext,
								ParentIdLoggingContext,
								allocation => allocation.ItemActionId
							)
							).Concat(
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.DailyUsePickCostAllocations.GroupBy(
									allocation => allocation.PickId,
									(pickId, collection) => new { PickId = pickId, Value = collection.Sum(allocation => allocation.Cost) }
								),
								loggingContext,
								ParentIdLoggingContext,
								allocation => allocation.PickId
							)
							).Concat(
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.CostAllocationInstances,
								loggingContext,
								ParentIdLoggingContext,
								instance => instance.InternalParentId
							)
							).Concat(
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.Actions,
								loggingContext,
								ParentIdLoggingContext,
								action => action.ActionListId
							)
							).Concat(
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.Items.DeletedFirst().Where(item => item.SerializedItem),
								loggingContext,
								ParentIdLoggingContext,
								item => item.Id
							)
							).Concat(
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.SparePartRelations.DeletedFirst().Where(relation => relation.Item.SerializedItem),
								loggingContext,
								ParentIdLoggingContext,
								relation => relation.InstalledItemId
							)
							).Concat(
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.ItemActionLists.DeletedFirst().Where(action => action.AllowQuantityIncrease),
								loggingContext
							)
							).Concat(
							new SerializedItemsVisibilityUpdatedLogContextCollection(
								context.SerializedItemInstances.DeletedFirst().Where(item => item.AllowInternalUse)
							)
							)
						}
					}
					.Concat(LogContextCollection.Group(
							"SyncSerializedItems",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.SerializedItemInstances.Where(item => item.AllowInternalUse)
							)
						))
					.Concat(LogContextCollection.Group(
							"SyncSerializedItemInstanceComments",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.SerializedItemInstanceComments,
								loggingContext,
								ParentIdLoggingContext,
								link => link.ParentId
							)
						))
					.Concat(LogContextCollection.Group(
							"SyncSerializedItemInstanceDocuments",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.SerializedItemDocuments,
								loggingContext,
								ParentIdLoggingContext,
								link => link.ParentId
							)
						))
					.Concat(LogContextCollection.Group(
							"SyncSerializedItemInstanceCustomFieldValues",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.SerializedItemInstanceCustomFieldValues,
								loggingContext
							)
						))
					.Concat(LogContextCollection.Group(
							"SyncDailyUseReturnedQuantities",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.DailyUseReturnedQuantities.DeletedFirst(),
								loggingContext
							)
						))
					.Concat(LogContextCollection.Group(
							"SyncItemActionListAcls",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.ActionListAcls.DeletedFirst(),
								loggingContext
							)
						))
					.Concat(LogContextCollection.Group(
							"SyncActionQuantities",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.ActionQuantities,
								loggingContext
							)
						))
					.Concat(LogContextCollection.Group(
							"SyncItemImages",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.ItemImages,
								loggingContext
							)
						))
					.Concat(LogContextCollection.Group(
							"SyncItemTranslations",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.ItemTranslations,
								loggingContext
							)
						))
					.Concat(LogContextCollection.Group(
							"SyncAssemblyItemRelations",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.AssemblyItemRelations.DeletedFirst(),
								loggingContext
							)
						))
					.Concat(LogContextCollection.Group(
							"SyncPickListItemRelations",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.PickListItemRelations.DeletedFirst(),
								loggingContext
							)
						))
					.Concat(LogContextCollection.Group(
							"SyncPickListCARelations",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.PickListCARelations.DeletedFirst(),
								loggingContext
							)
						))
					.Concat(LogContextCollection.Group(
							"SyncPickListUserRelations",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.PickListUserRelations.DeletedFirst(),
								loggingContext
							)
						))
					.Concat(LogContextCollection.Group(
							"SyncPickListUserGroupRelations",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.PickListUserGroupRelations.DeletedFirst(),
								loggingContext
							)
						))
					.Concat(LogContextCollection.Group(
							"SyncStorageDeviceStackBoundaries",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.StorageDeviceStackBoundaries.DeletedFirst(),
								loggingContext
							)
						))
					.Concat(LogContextCollection.Group(
							"SyncEntityThumbnails",
							Infrastructure.Orchestration.Extensions.EntityBaseCollectionExtensions.CreateLogContextCollection(
								context.EntityThumbnails.DeletedFirst(),
								loggingContext
							)
						))
					.Concat(LogContextCollection.Group(
							"Synchronized entities",
							new SerializedItemsVisibilityUpdatedLogContextCollection(
								context.SerializedItemInstances.DeletedFirst().Where(item => item.AllowExternalUse)
							)
						))
				);

				// nameof(context) passes the literal name "context". The whole write context,
				// after both PerformChanges calls, is handed over together with the serialization
				// settings.
				await _executor.GetOrAddSuccessor(
					new SynchronizeDataCommand(serializeSettings, nameof(context), context)
				);

				// Starts the log for this pass with the customer, device and session ids. The
				// user, picker, pusher and connection type are left null.
				await _executor.GetOrAddSuccessor(
					new DailyUseLogInitializationCommand(
						loggingContext,
						new
						{
							CustomerId = _customerId,
							DeviceId = _deviceId,
							RequestId = _logSessionId,
							UserId = default(string),
							PickedBy = default(string),
							PushedBy = default(string),
							ConnectionType = (string)null
						}
					)
				);

				#region Print post-initialized entities that were created during synchronization to ApplicationLogRecords

				// Written after SynchronizeDataCommand has been queued, with one Information
				// record for each source id in EntityThumbnailSourceIdsToAdd.
				DiagnosticLogVerboseCommand.LogVerbose(
					_retriever,
					collection: context.EntityThumbnailSourceIdsToAdd
						.Select(entityThumbnailSourceIdsToAdd => new
						{
							ApplicationLogRecordTypeId = 2,
							ApplicationLogRecordPriority = loggingContext[Keys.LogPriorityLogKey + Lookups.ApplicationLogRecordPriorityApplicationLogRecordPriority.Information],
							ApplicationLogRecordCategory = TorvaNia.Stock.Lookups.StockApplicationLogRecordCategory.InfoSfi,
							ApplicationLogRecordSource = TorvaNia.Stock.Lookups.StockApplicationLogRecordSource.StockApplication,
							CreatedApplicationLogRecord = "EntityThumbnailSourceIdsToAdd",
							Id = entityThumbnailSourceIdsToAdd
						}),
					loggingContext: loggingContext
				);

				#endregion

				#region Store & log entity thumbnail operations

				// Stores the thumbnail files before the operation records are built, so the
				// logging below runs after the storage call.
				context.StoreEntityThumbnailFiles(cancellationToken);

				// An operation is logged at Information priority when FilesAreValid is true and at
				// Warning priority otherwise. It is labelled "Change" when IsChangeOperation is
				// true and "Delete" otherwise, and each file's source entity, original image
				// location and file are listed.
				DiagnosticLogVerboseCommand.LogVerbose(
					_retriever,
					collection: context.EntityThumbnailOperations
						.Select(entityThumbnailOperation => new
						{
							ApplicationLogRecordTypeId = 2,
							ApplicationLogRecordPriority = entityThumbnailOperation.FilesAreValid
								? loggingContext[Keys.LogPriorityLogKey + Lookups.ApplicationLogRecordPriorityApplicationLogRecordPriority.Information]
								: loggingContext[Keys.LogPriorityLogKey + Lookups.ApplicationLogRecordPriorityApplicationLogRecordPriority.Warning],
							ApplicationLogRecordCategory = TorvaNia.Stock.Lookups.StockApplicationLogRecordCategory.InfoSfi,
							ApplicationLogRecordSource = TorvaNia.Stock.Lookups.StockApplicationLogRecordSource.StockApplication,
							CreatedApplicationLogRecord = "EntityThumbnailOperation",
							Operation = entityThumbnailOperation.IsChangeOperation ? "Change" : "Delete",
							Files = entityThumbnailOperation.Files
								.Select(entityThumbnailOperationFile => new
								{
									SourceEntityId = entityThumbnailOperationFile.SourceEntityId,
									OriginalImageSourceLocation = entityThumbnailOperationFile.OriginalImageSourceLocation,
									File = entityThumbnailOperationFile.File
								})
						}),
					loggingContext: loggingContext
				);

				#endregion

				#region Storage media

				// Gets the same write context, and its delegate returns the same loggingContext
				// instance, so any entries the task adds go into this pass's log.
				await _executor.GetOrAddSuccessor(
					new DailyUseAttachmentsUploadingTask(
						context,
						() => loggingContext
					)
				);

				#endregion

				#region Print media library file parsing warnings to ApplicationLogRecords

				// Warnings are read from the _mediaLibraryFilesParser field, not from the parser
				// resolved from the scope for the write context. Each warning becomes one
				// Warning-priority record in the WarningSfi category.
				DiagnosticLogVerboseCommand.LogVerbose(
					_retriever,
					collection: _mediaLibraryFilesParser.Warnings
						.Select(warning => new
						{
							ApplicationLogRecordTypeId = 2,
							ApplicationLogRecordPriority = loggingContext[Keys.LogPriorityLogKey + Lookups.ApplicationLogRecordPriorityApplicationLogRecordPriority.Warning],
							ApplicationLogRecordCategory = TorvaNia.Stock.Lookups.StockApplicationLogRecordCategory.WarningSfi,
							ApplicationLogRecordSource = TorvaNia.Stock.Lookups.StockApplicationLogRecordSource.StockApplication,
							CreatedApplicationLogRecord = "MediaLibraryFilesParserSimpleWarning",
							message = warning
						}),
					loggingContext: loggingContext
				);

				// Queued last inside the scope, after every log call above has added its entries
				// to loggingContext.
				await _executor.GetOrAddSuccessor(new DailyUseLogCreationCommand(loggingContext).OnError(false));

				#endregion
			}

			// Runs after the scope is disposed. The status stored is OK, and the full type name of
			// SynchronizeDataSuccessMarker goes in as the message.
			_state.StoreError(HttpStatusCode.OK, typeof(SynchronizeDataSuccessMarker).FullName);
		}

		/// <summary>
		/// A log context collection named "SerializedItemsVisibilityUpdated", built from the
		/// serialized items it is given. It accepts a non-generic IEnumerable, so any filtered
		/// sequence of serialized item instances can be passed straight in.
		/// </summary>
		private sealed class SerializedItemsVisibilityUpdatedLogContextCollection : LogContextCollection
		{
			public SerializedItemsVisibilityUpdatedLogContextCollection(IEnumerable serializedItems)
				: base("SerializedItemsVisibilityUpdated", CreateLogContextCollection(serializedItems))
			{
			}
		}
	}
}
