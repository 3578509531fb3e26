/*
 * Builds the OData model that describes the daily-use stock service: its entity sets, entity and
 * complex types, enum types, and the bound actions and functions that clients call on those sets.
 * One static entry point creates a new convention builder. It registers types and sets, keys,
 * ignored types and operations on that builder, and then turns it into an immutable IEdmModel.
 * Every registration feeds that one builder, so nothing is built until the final GetEdmModel call.
 * Each request to the public method therefore produces a fresh model.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    using Eldatix.TorvaNia.Domain.Model.Lookups;
    using Eldatix.TorvaNia.Events.Contracts;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
    using Eldatix.TorvaNia.Stock.Contracts.Views;
    using Eldatix.TorvaNia.Stock.DailyUse.Vending;
    using Eldatix.TorvaNia.Stock.Lookups;
    using Microsoft.OData.Edm;
    using Microsoft.AspNet.OData.Builder;

    public static class DailyUseModelBuilder
    {
        /// <summary>
        /// Returns a newly built model on every call, because the private builder method creates
        /// its own ODataConventionModelBuilder each time and holds no cached state. Callers that
        /// need one shared model should call it once and keep the result.
        /// </summary>
        public static IEdmModel GetEdmModel()
        {
            return DailyUseModelBuilder.GetImplicitEdmModel();
        }

        /// <summary>
        /// Registers everything on a single convention builder and returns its model. Registrations
        /// are recorded and only resolved in the final GetEdmModel call, so the order of most calls
        /// does not change the result. The exceptions are reused configuration objects: an action
        /// captured in a variable collects every later Parameter or Returns call made on that
        /// variable.
        /// </summary>
        private static IEdmModel GetImplicitEdmModel()
        {
            // Namespace qualifies every type and bound operation in $metadata, so by default an
            // action is addressed as, for example, POST ~/ItemActions/Stock.DailyUse.PostMany.
            // ContainerName names the entity container that holds the sets.
            var builder = new ODataConventionModelBuilder
            {
                Namespace = "Stock.DailyUse",
                ContainerName = "Default",
            };

            // Both names refer to the same builder instance, so every registration below goes to
            // the builder created just above.
            var model = builder;

            // Enum types are registered explicitly so they appear in the model under this
            // namespace, whether or not a registered property or parameter reaches them.
            model.AddEnumType(typeof(PickingFlow));
            model.AddEnumType(typeof(DeviceStatus));
            model.AddEnumType(typeof(DeviceType));
            model.AddEnumType(typeof(DeviceType));
            model.AddEnumType(typeof(AuthenticationType));
            // The lookup enums are written with their full names because types with the same short
            // name exist in other imported namespaces.
            model.AddEnumType(typeof(Eldatix.TorvaNia.Stock.Lookups.ItemType));
            model.AddEnumType(typeof(Eldatix.TorvaNia.Stock.Lookups.ItemStatus));
            model.AddEnumType(typeof(ItemClassification));
            model.AddEnumType(typeof(ServiceType));
            model.AddEnumType(typeof(CostAllocationValueType));
            model.AddEnumType(typeof(EventType));
            model.AddEnumType(typeof(LocationAssignmentRule));
            model.AddEnumType(typeof(EventSeverity));
            // EntitySet registers both the set name and its entity type. Without an explicit
            // HasKey, the convention pass looks for a key property named Id or the type name
            // followed by Id.
            model.EntitySet<Eldatix.TorvaNia.Stock.CostAllocationLevel>("CostAllocationLevels");
            // Ignore keeps an import/export type out of the model even if the convention pass
            // would otherwise add it through a property of a registered type.
            model.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationLevel>();
            model.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationLevelType>();
            // Keeps the entity type configuration so that collection-bound operations can be
            // attached to it below.
            var CostAllocationDefinitions = model.EntitySet<Eldatix.TorvaNia.Stock.CostAllocationDefinition>("CostAllocationDefinitions").EntityType;
            
            model.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationDefinition>();            
            // Collection-bound action: POST ~/CostAllocationDefinitions/Stock.DailyUse.GetViews
            // with no parameters. Because it uses ReturnsCollectionFromEntitySet, the results are
            // serialized as members of the CostAllocationStructures set, so they carry that set's
            // context.
            CostAllocationDefinitions.Collection.Action("GetViews")
                .ReturnsCollectionFromEntitySet<CostAllocationDefinitionView>("CostAllocationStructures");

            model.EntitySet<Eldatix.TorvaNia.Stock.CostAllocationInstance>("CostAllocationInstances");
            model.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationHierarchy>();
            model.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationItemRestriction>();
            model.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationUserRestriction>();
            model.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationGroupRestriction>();

            // Registering a set name that already exists with the same CLR type returns the
            // existing set. Registering it with a different type makes the builder throw, so each
            // set name must stay tied to one type everywhere in this method.
            var structures = model.EntitySet<CostAllocationDefinitionView>("CostAllocationStructures").EntityType;
            // The key must be declared here: the convention would look for a property named after
            // CostAllocationDefinitionView, not CostAllocationDefinitionId.
            structures.HasKey(s => s.CostAllocationDefinitionId);
            // ValuesForLevel returns CostAllocationDefinitionView rows for a given level. It takes
            // a level id and a collection of definition ids, and an item id that is marked
            // optional, so callers may leave it out of the request body.
            var valuesForLevel = structures.Collection.Action("ValuesForLevel");
            valuesForLevel.ReturnsCollectionFromEntitySet<CostAllocationDefinitionView>("CostAllocationStructures");
            valuesForLevel.Parameter<string>("levelId");
            valuesForLevel.CollectionParameter<string>("definitions");
            valuesForLevel.Parameter<string>("itemId").Optional();

            // DeviceInfoView entities are exposed as the DeviceViews set, and the IdentityProfiles
            // function is bound to its collection.
            var deviceProfiles = model.EntitySet<DeviceInfoView>("DeviceViews").EntityType;
            // A function, unlike an action, is invoked with GET and must not change state: GET
            // ~/DeviceViews/Stock.DailyUse.IdentityProfiles() returns a single DeviceInfoView, not
            // a collection.
            deviceProfiles.Collection
                .Function("IdentityProfiles")
                .ReturnsFromEntitySet<DeviceInfoView>("DeviceViews");

            // The set configuration is kept because several storage-device operations are bound to
            // its entity type further down.
            var storageDeviceViews = model.EntitySet<StorageDeviceView>("StorageDeviceViews");

            // Hardware and plain stock location views get separate set names, so each set name
            // stays tied to one CLR type.
            model.EntitySet<HardwareStockLocationView>("StockLocationViews");
            model.EntitySet<StockLocationView>("StockLocations");
            model.EntitySet<CodeEntityView>("CodeEntities");
            model.EntitySet<StorageModule>("StorageModules");
            model.EntitySet<StorageModuleView>("DailyUseStorageModules");
            model.EntitySet<SerializedItemInstanceCommentView>("SerializedItemComments");
            model.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportStorageModule>();

            model.EntitySet<DeviceAssignmentView>("ItemDeviceAssignmentViews");
            model.EntitySet<LocationAssignmentView>("ItemLocationAssignmentViews");
            model.EntitySet<ItemAssignmentStockLocationView>("ItemAssignmentStockLocationViews");

            model.EntitySet<CustomFieldListItem>("CustomFieldListItems");
            model.EntitySet<CustomField>("CustomFields");

            // These view types are registered as entity types without sets. Operation results and
            // entity parameters use entity types, and every entity type needs a key, so each key
            // is stated here.
            model.EntityType<ItemLocationForItemActionView>().HasKey(view => view.Id);
            model.EntityType<LocationsFromRestockView>().HasKey(view => view.Id);
            model.EntityType<AvailablePickForReturnView>().HasKey(view => view.Id);

            // AutoExpand makes responses that include a configuration preview carry its
            // Configuration collection inline without the client sending $expand. The
            // PreviewConfiguration action below relies on this.
            model.EntityType<StorageDeviceConfigurationPreview>()
                .HasMany(x => x.Configuration).AutoExpand = true;

            // These views are keyed by ItemId and ItemActionId, which the Id/TypeNameId convention
            // would not find, so HasKey is required for them.
            model.EntityType<ItemRestockQuantity>().HasKey(view => view.ItemId);
            model.EntityType<ItemActionForRestockQuantity>().HasKey(view => view.ItemActionId);

            // Complex types have no key and no set. They serve as nested values, parameters or
            // return elements, such as the CostAllocationPath values used elsewhere.
            model.ComplexType<ItemLocationForRestockView>();
            model.ComplexType<StockLocationInfoView>();
            model.ComplexType<ItemLocationForReturnView>();
            model.ComplexType<LocationsForItemActionView>();
            model.ComplexType<CostAllocationPath>();
            model.ComplexType<CategoryView>();
            model.ComplexType<ItemAssignmentView>();

            // Only the collection configuration is kept, because both notification operations are
            // bound to the whole ItemNotifications collection, not to one notification.
            var itemNotifications = model.EntitySet<ItemNotification>("ItemNotifications").EntityType.Collection;
            model.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportItemNotification>();

            // Returns a single ItemNotificationMessagesView, not an entity from a set. Both
            // parameters are marked required: a list of item ids and a list of NotificationType
            // values to filter by.
            var notificationMessages = itemNotifications.Action("GetNotificationMessages")
                .Returns<ItemNotificationMessagesView>();
            notificationMessages.CollectionParameter<string>("itemIds").Required();
            notificationMessages.CollectionParameter<NotificationType>("types").Required();

            // Same filter by notification type as above, but scoped by one action list id instead
            // of explicit item ids, and returning a collection.
            var actionListNotificationMessages = itemNotifications.Action("GetActionListNotificationMessages")
                .ReturnsCollection<ItemNotificationMessagesView>();
            actionListNotificationMessages.Parameter<string>("listId").Required();
            actionListNotificationMessages.CollectionParameter<NotificationType>("types").Required();

            // GetViews on StorageModule is a GET function. It returns LantarioStorageModuleView
            // values that are not tied to an entity set, so they are serialized without set
            // context.
            model.EntityType<StorageModule>().Collection
                .Function("GetViews")
                .ReturnsCollection<LantarioStorageModuleView>();

            // Bound to the StorageModule collection; both id and code are required in the POST
            // body, and the updated LantarioStorageModuleView is returned.
            var getLantarioStorageModule = model.EntityType<StorageModule>().Collection.Action("AssignLantarioDataMatrixCode");
            getLantarioStorageModule
                .Returns<LantarioStorageModuleView>();
            getLantarioStorageModule.Parameter<string>("id").Required();
            getLantarioStorageModule.Parameter<string>("code").Required();

            // Returns, from the StorageDeviceViews set, the storage devices that this action
            // reports as uninitialized; it takes no parameters.
            storageDeviceViews.EntityType.Collection.Action("GetUninitialized")
                .ReturnsCollectionFromEntitySet<StorageDeviceView>("StorageDeviceViews");

            // Applies a configuration file to a storage device. The file path and device id are
            // required, and the modules list is optional.
            var applyConfiguration = storageDeviceViews.EntityType.Collection.Action("ApplyConfiguration")
                .Returns<System.Web.Http.IHttpActionResult>();
            applyConfiguration.Parameter<string>("filePath").Required();
            applyConfiguration.Parameter<string>("storageDeviceId").Required();
            applyConfiguration.CollectionParameter<string>("modules").Optional();

            // ReturnsFromEntitySet also registers the StorageDeviceConfigurationPreview set if it
            // does not exist yet. Combined with the AutoExpand setting above, each preview is
            // returned with its Configuration entries inline.
            var previewConfiguration = storageDeviceViews.EntityType.Collection.Action("PreviewConfiguration")
                .ReturnsFromEntitySet<StorageDeviceConfigurationPreview>("StorageDeviceConfigurationPreview");
            previewConfiguration.Parameter<string>("storageDeviceId").Required();
            previewConfiguration.Parameter<string>("filePath").Required();

            // A function, so the parameter travels in the URL: GET
            // ~/StorageDeviceViews/Stock.DailyUse.GetConfiguration(storageDeviceId='d1') returns
            // StorageModuleInfoView rows.
            var getStorageDevicesConfiguration = storageDeviceViews.EntityType.Collection.Function("GetConfiguration")
                .ReturnsCollectionFromEntitySet<StorageModuleInfoView>("StorageModuleInfoView");
            getStorageDevicesConfiguration.Parameter<string>("storageDeviceId").Required();

            // Most list-based picking, receiving, scrapping and restocking operations hang off the
            // ItemActions collection. Several of them share a name with operations bound to other
            // types; the bound type keeps them apart.
            var itemActions = model.EntitySet<ItemActionView>("ItemActions").EntityType.Collection;

            // Bulk create: the request body carries an entities array of ItemActionView, and the
            // response is drawn from the ItemActions set.
            var postMany = itemActions.Action("PostMany").ReturnsCollectionFromEntitySet<ItemActionView>("ItemActions");
            postMany.CollectionEntityParameter<ItemActionView>("entities");

            // The next three actions take one listId and return per-list aggregated or per-item
            // views. The ItemActionItemView set is created by the first of them and reused by the
            // second.
            var actionQuantities = itemActions.Action("GetItemQuantityAggregationByList")
                .ReturnsCollectionFromEntitySet<AggregatedItemActionView>("AggregatedItemActionViews");
            actionQuantities.Parameter<string>("listId");

            var serviceCalibrationQuantities = itemActions.Action("GetServiceCalibrationItemView")
                .ReturnsCollectionFromEntitySet<ItemActionItemView>("ItemActionItemView");
            serviceCalibrationQuantities.Parameter<string>("listId");

            var transferQuantities = itemActions.Action("GetTransferItemView")
                .ReturnsCollectionFromEntitySet<ItemActionItemView>("ItemActionItemView");
            transferQuantities.Parameter<string>("listId");

            // Receive, not-received and restock views return ItemActionQuantityView values that
            // are not tied to a set, and each requires a listId. The restock variant can be
            // narrowed to one item.
            var getReceiveItemView = itemActions.Action("GetReceiveItemView")
                .ReturnsCollection<ItemActionQuantityView>();
            getReceiveItemView.Parameter<string>("listId").Required();

            var getNotReceivedItemView = itemActions.Action("GetNotReceivedItemView")
                .ReturnsCollection<ItemActionQuantityView>();
            getNotReceivedItemView.Parameter<string>("listId").Required();

            var getRestockItemView = itemActions.Action("GetRestockItemView").ReturnsCollection<ItemActionQuantityView>();
            getRestockItemView.Parameter<string>("listId").Required();
            getRestockItemView.Parameter<string>("itemId").Optional();

            // Takes ItemRestockQuantity values, which are keyed by ItemId above, and returns the
            // available quantity per item from the ItemAvailableQuantity set.
            var getItemQuantityForRestock = itemActions.Action("ItemQuantitiesForRestock")
                .ReturnsCollectionFromEntitySet<ItemAvailableQuantity>("ItemAvailableQuantity");
            getItemQuantityForRestock.CollectionParameter<ItemRestockQuantity>("items");

            // Plural and singular forms come in pairs: the plural takes an items collection and
            // the singular takes one item. Both return location rows from the
            // ItemLocationForItemActionView set, so a client can resolve one or many picks with
            // the same result shape.
            var itemLocationsForServices = itemActions.Action("ItemLocationsForServices")
                .ReturnsCollectionFromEntitySet<ItemLocationForItemActionView>("ItemLocationForItemActionView");
            itemLocationsForServices.CollectionEntityParameter<ItemActionForPickView>("items");

            var itemLocationsForService = itemActions.Action("ItemLocationsForService")
                .ReturnsCollectionFromEntitySet<ItemLocationForItemActionView>("ItemLocationForItemActionView");
            itemLocationsForService.EntityParameter<ItemActionForPickView>("item");

            var itemLocationsForTransfers = itemActions.Action("ItemLocationsForTransfers")
                .ReturnsCollectionFromEntitySet<ItemLocationForItemActionView>("ItemLocationForItemActionView");
            itemLocationsForTransfers.CollectionEntityParameter<ItemActionForPickView>("items");

            var itemLocationsForTransfer = itemActions.Action("ItemLocationsForTransfer")
                .ReturnsCollectionFromEntitySet<ItemLocationForItemActionView>("ItemLocationForItemActionView");
            itemLocationsForTransfer.EntityParameter<ItemActionForPickView>("item");

            // Picking for service or transfer takes the chosen location rows back as entities and
            // returns the resulting rows from the same set.
            var pickItemForServiceMany = itemActions.Action("PickForServiceMany")
                .ReturnsCollectionFromEntitySet<ItemLocationForItemActionView>("ItemLocationForItemActionView");
            pickItemForServiceMany.CollectionEntityParameter<ItemLocationForItemActionView>("entities");

            var pickItemForTransferMany = itemActions.Action("PickForTransferMany")
                .ReturnsCollectionFromEntitySet<ItemLocationForItemActionView>("ItemLocationForItemActionView");
            pickItemForTransferMany.CollectionEntityParameter<ItemLocationForItemActionView>("entities");

            // Receive and scrap take quantity views as plain collection parameters, not as entity
            // parameters, and return the affected item actions.
            var receiveMany = itemActions.Action("ReceiveMany").ReturnsCollectionFromEntitySet<ItemActionView>("ItemActions");
            receiveMany.CollectionParameter<ItemActionQuantityView>("items");

            var scrapMany = itemActions.Action("ScrapMany").ReturnsCollectionFromEntitySet<ItemActionView>("ItemActions");
            scrapMany.CollectionParameter<ItemActionScrapQuantityView>("items");

            // CreateList builds location rows from restock quantities. UpdateList takes edited
            // rows plus a transactionId, which links the update to a transaction started earlier.
            var createList = itemActions.Action("CreateList")
                .ReturnsCollectionFromEntitySet<ItemLocationForItemActionView>("ItemLocationForItemActionView");
            createList.CollectionEntityParameter<ItemRestockQuantity>("items");

            var updateList = itemActions.Action("UpdateList")
                .ReturnsCollectionFromEntitySet<ItemLocationForItemActionView>("ItemLocationForItemActionView");
            updateList.CollectionEntityParameter<ItemLocationForItemActionView>("locations");
            updateList.Parameter<string>("transactionId");

            // No return type is configured for either cancel action, so the model declares them as
            // returning nothing.
            var cancelMany = itemActions.Action("CancelMany");
            cancelMany.CollectionParameter<ItemActionScrapQuantityView>("items");

            var cancelManyForTransfer = itemActions.Action("CancelManyForTransfer");
            cancelManyForTransfer.CollectionParameter<ItemActionScrapQuantityView>("items");

            // RestockFromList combines location rows, per-action quantities, serialized instances,
            // a transaction id and vending transaction data in one POST body, and returns the
            // resulting location rows.
            var restockFromList = itemActions.Action("RestockFromList").ReturnsCollectionFromEntitySet<ItemLocationForItemActionView>("ItemLocationForItemActionView");
            restockFromList.CollectionEntityParameter<ItemLocationForRestockView>("entities");
            restockFromList.CollectionEntityParameter<ItemActionForRestockQuantity>("itemActionQuantities");
            restockFromList.CollectionEntityParameter<SerializedItemInstanceView>("serializedItemInstances");
            restockFromList.Parameter<string>("transactionId");
            restockFromList.CollectionParameter<VendingTransaction>("dataContext");

            // FinishRestock requires the transactionId that the restock calls before it carried,
            // and declares no return value.
            var finishRestock = itemActions.Action("FinishRestock");
            finishRestock.Parameter<string>("transactionId").Required();

            // The chain ends in CollectionParameter, which is still called on the same action
            // configuration, so keys becomes GetByIds' parameter.
            model.EntityType<ItemAssignmentStockLocationView>().Collection
                .Action("GetByIds")
                .ReturnsCollectionFromEntitySet<ItemAssignmentStockLocationView>("ItemAssignmentStockLocationViews")
                .CollectionParameter<string>("keys");

            // Two GET functions return pick views for service/calibration and transfer lists, each
            // from its own set registered by these calls.
            var entityType = model.EntitySet<ItemActionList>("ItemActionLists").EntityType;
            var collectionForItemActionList = entityType.Collection;
            collectionForItemActionList
                .Function("GetServiceCalibrationListViews")
                .ReturnsCollectionFromEntitySet<ServiceListPickView>("ServiceCalibrationListViews");

            collectionForItemActionList
                .Function("GetTransferListViews")
                .ReturnsCollectionFromEntitySet<TransferListPickView>("TransferListViews");

            // Chained Parameter calls add itemId to the action just configured, because each
            // Returns call hands back that action's configuration.
            collectionForItemActionList
                .Action("GetItemActionListViewsByItemId")
                .ReturnsCollectionFromEntitySet<ItemActionListQuantityView>("ItemActionListQuantityViews")
                .Parameter<string>("itemId");

            collectionForItemActionList
                .Action("IsActiveOrderForItem")
                .Returns<bool>()
                .Parameter<string>("itemId");

            // DeviceSettings is keyed explicitly on Id; Devices relies on the key convention.
            model.EntitySet<Device>("Devices");
            model.EntitySet<DeviceSettings>("DeviceSettings").EntityType.HasKey(x => x.Id);
            // ItemLocationAssignmentView is exposed as ItemQuantitySettings. All of the assignment
            // maintenance actions below are bound to that collection.
            var collectionForItemAssignment = model.EntitySet<ItemLocationAssignmentView>("ItemQuantitySettings").EntityType.Collection;
            collectionForItemAssignment
                .Action("DeleteAllForItem")
                .Parameter<string>("itemId");

            // MoveSettings takes its whole input as one required MoveSettingsInfo entity named
            // params, and declares no return value.
            collectionForItemAssignment
                .Action("MoveSettings")
                .EntityParameter<MoveSettingsInfo>("params").Required();

            // WithdrawFromList follows the same pattern as the other FromList actions: required
            // entities, an optional transactionId and optional vending transaction data.
            var withdrawFromList = collectionForItemAssignment
                .Action("WithdrawFromList");
            withdrawFromList.CollectionEntityParameter<WithdrawItem>("entities").Required();
            withdrawFromList.Parameter<string>("transactionId").Optional();
            withdrawFromList.CollectionParameter<VendingTransaction>("dataContext").Optional();

            // Three withdraw-list builders differ only in their single required key, which may be
            // an item, a location or an assignment. Each returns a LocationsListView of
            // ItemLocationForWithdrawListView.
            collectionForItemAssignment
                .Action("CreateItemWithdrawList")
                .Returns<LocationsListView<ItemLocationForWithdrawListView>>()
                .Parameter<string>("itemId").Required();

            collectionForItemAssignment
                .Action("CreateLocationWithdrawList")
                .Returns<LocationsListView<ItemLocationForWithdrawListView>>()
                .Parameter<string>("locationId").Required();

            collectionForItemAssignment
                .Action("CreateSettingWithdrawList")
                .Returns<LocationsListView<ItemLocationForWithdrawListView>>()
                .Parameter<string>("assignmentId").Required();

            // DeleteMany takes string keys, not entities, and declares no return value.
            collectionForItemAssignment
                .Action("DeleteMany")
                .CollectionParameter<string>("entities").Required();

            // All three filters are optional, so one action serves lookups by item, by location,
            // by rule or by any mix. Results come from the ItemLocationAssignmentViews set
            // registered earlier with the same type.
            var itemLocationAssignmentViews = collectionForItemAssignment.Action("ItemLocationAssignmentViews")
                .ReturnsCollectionFromEntitySet<LocationAssignmentView>("ItemLocationAssignmentViews");
            itemLocationAssignmentViews.Parameter<string>("itemId").Optional();
            itemLocationAssignmentViews.Parameter<string>("locationId").Optional();
            itemLocationAssignmentViews.Parameter<string>("rule").Optional();
            
            // ItemDeviceAssignmentView is exposed as ItemQuantityPreferences, but its bound action
            // returns DeviceAssignmentView rows from a separate set, optionally filtered by
            // location.
            model.EntitySet<ItemDeviceAssignmentView>("ItemQuantityPreferences")
                .EntityType
                .Collection
                .Action("ItemDeviceAssignmentViews")
                .ReturnsCollectionFromEntitySet<DeviceAssignmentView>("ItemDeviceAssignmentViews")
                .Parameter<string>("locationId").Optional();

            // Returns a single LocationForRecycleView; its key is declared below as LocationId.
            model.EntityType<StockLocationView>().Collection.Action("LocationsForRecycleList").ReturnsFromEntitySet<LocationForRecycleView>("LocationForRecycleView");

            // The adjustment workflow mirrors the others. One action builds rows from a required
            // list of AdjustItem, one returns quantities for a required item, and AdjustFromList
            // applies the changes, optionally inside a transaction.
            var itemLocationForAdjustment = model.EntitySet<ItemLocationForAdjustmentView>("ItemLocationForAdjustmentViews").EntityType.Collection;
            var createAdjustmentList = itemLocationForAdjustment
                .Action("CreateAdjustmentList")
                .ReturnsCollectionFromEntitySet<ItemLocationForAdjustmentView>("ItemLocationForAdjustmentViews");
            createAdjustmentList.CollectionEntityParameter<AdjustItem>("list").Required();

            var adjustmentList = itemLocationForAdjustment
                .Action("AdjustmentList");
            adjustmentList.Parameter<string>("itemId").Required();
            // The return type is set after the parameter; because configuration resolves only at
            // model build, the order of these calls does not matter.
            adjustmentList.ReturnsCollectionFromEntitySet<QuantitiesListView>("QuantitiesListViews");

            var adjustFromList = itemLocationForAdjustment
                .Action("AdjustFromList");
            adjustFromList.Parameter<string>("transactionId").Optional();
            adjustFromList.CollectionEntityParameter<AdjustItem>("entities").Required();
            adjustFromList.CollectionParameter<VendingTransaction>("dataContext").Optional();

            // TrayStockLocationView has no set of its own here; its collection still hosts save,
            // load and delete operations.
            var collectionForTray = model.EntityType<TrayStockLocationView>().Collection;
            collectionForTray
                .Action("SaveMany")
                .CollectionEntityParameter<TrayStockLocationView>("entities").Required();

            // GetForModule needs both the module id and the device id to select tray locations.
            var getForModule = collectionForTray
                .Action("GetForModule");
            getForModule.ReturnsCollectionFromEntitySet<ItemAssignmentTrayStockLocationView>("ItemAssignmentTrayStockLocationViews");
            getForModule.Parameter<string>("storageModuleId").Required();
            getForModule.Parameter<string>("storageDeviceId").Required();

            // DeleteAll is scoped by a required storage module id and declares no return value.
            collectionForTray
                .Action("DeleteAll")
                .Parameter<string>("storageModuleId").Required();

            model.EntityType<TrayStorageModuleView>()
                .Collection
                .Action("GetViews");
            getForModule.ReturnsCollectionFromEntitySet<TrayStorageModuleView>("TrayStorageModuleViews");
            getForModule.Parameter<string>("storageDeviceId").Required();

            // Serialized item instances are exposed as SerializedItems with a bulk PostMany, like
            // the other PostMany actions, but bound to this set.
            var serializedItems = model.EntitySet<SerializedItemInstanceView>("SerializedItems");
            serializedItems.EntityType.Collection
                .Action("PostMany")
                .ReturnsCollectionFromEntitySet<SerializedItemInstanceView>("SerializedItems")
                .CollectionEntityParameter<SerializedItemInstanceView>("entities");

            // Overview returns one SerializedItemInstanceOverview for a given instance id, not
            // entities from a set.
            model.EntityType<SerializedItemInstanceView>()
                .Collection
                .Action("Overview")
                .Returns<SerializedItemInstanceOverview>()
                .Parameter<string>("instanceId");

            // Filter takes one structured SerializedItemInstanceFilter parameter instead of
            // separate arguments and returns matching instances from SerializedItems.
            model.EntityType<SerializedItemInstanceView>()
                .Collection
                .Action("Filter")
                .ReturnsCollectionFromEntitySet<SerializedItemInstanceView>("SerializedItems")
                .Parameter<SerializedItemInstanceFilter>("filter");

            model.EntityType<ItemActionView>().HasKey(x => x.Id);

            model.EntityType<ItemActionList>().HasKey(x => x.Id);

            model.EntitySet<ItemCategory>("ItemCategories");
            model.EntitySet<Item>("Items");
            // Item is keyed on Id. The three ignored properties are left out of $metadata and out
            // of Item payloads.
            model.EntityType<Item>().HasKey(x => x.Id);
            model.EntityType<Item>().Ignore(x => x.InternalId);
            model.EntityType<Item>().Ignore(x => x.ItemQuantityPreferences);
            model.EntityType<Item>().Ignore(x => x.ItemQuantitySettings);
            model.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportItem>();

            // MoveItem declares no return value. Its quantity is a long, so it appears as
            // Edm.Int64 in the model.
            var moveItemPath = model.EntityType<Item>().Collection.Action("MoveItem");
            moveItemPath.Parameter<string>("pickId");
            moveItemPath.Parameter<long>("quantity");
            moveItemPath.CollectionParameter<SelectedCostAllocation>("selectedCostAllocations");
            moveItemPath.EntityParameter<SerializedItemInstanceView>("serializedItemInstance");

            // The itemIds collection is required; the result is a collection of per-item location
            // counts.
            var itemLocationCounts = model.EntityType<Item>().Collection.Action("ItemLocationCounts").ReturnsCollection<ItemLocationCountView>();
            itemLocationCounts.CollectionParameter<string>("itemIds").Required();

            var returnItemActions = model.EntitySet<Return>("Returns");
            
            // ReturnFromList, PickFromList and RestockFromList below share one shape: entities,
            // optional transactionId and optional vending dataContext. Return and restock also
            // accept serialized instances.
            var returnItemFromList = returnItemActions.EntityType.Collection.Action("ReturnFromList");
            returnItemFromList.ReturnsCollectionFromEntitySet<Return>("Returns");        
            returnItemFromList.CollectionEntityParameter<Return>("entities");
            returnItemFromList.CollectionEntityParameter<SerializedItemInstanceView>("serializedItemInstances");
            returnItemFromList.Parameter<string>("transactionId").Optional();
            returnItemFromList.CollectionParameter<VendingTransaction>("dataContext").Optional();

            // A Comment action exists on Returns, Picks and Restocks with the same parameters.
            // Each is addressed through its own set, for example POST
            // ~/Picks/Stock.DailyUse.Comment.
            var commentForReturnItems = returnItemActions.EntityType.Collection.Action("Comment");
            commentForReturnItems.Parameter<string>("comment");
            commentForReturnItems.Parameter<string>("transactionId").Optional();
            commentForReturnItems.CollectionParameter<string>("itemIds");

            var pickItemActionsList = model.EntitySet<Pick>("Picks");

            var pickItemFromList = pickItemActionsList.EntityType.Collection.Action("PickFromList");
            pickItemFromList.ReturnsCollectionFromEntitySet<Pick>("Picks");
            pickItemFromList.CollectionEntityParameter<Pick>("entities");            
            pickItemFromList.Parameter<string>("transactionId").Optional();
            pickItemFromList.CollectionParameter<VendingTransaction>("dataContext").Optional();

            var commentForPickItems = pickItemActionsList.EntityType.Collection.Action("Comment");
            commentForPickItems.Parameter<string>("comment");
            commentForPickItems.Parameter<string>("transactionId").Optional();
            commentForPickItems.CollectionParameter<string>("itemIds");

            model.EntitySet<Return>("Returns");
            model.EntitySet<Withdraw>("Withdraws");
            var restockActions = model.EntitySet<Restock>("Restocks");
            // GET function with no parameters that returns a plain boolean, not an entity.
            restockActions.EntityType.Collection.Function("IsRestockWithoutOrderAvailable").Returns<bool>();
            model.EntitySet<ItemLocationQuantity>("ItemLocationQuantities");
            var restockItemFromList = restockActions.EntityType.Collection.Action("RestockFromList");
            restockItemFromList.ReturnsCollectionFromEntitySet<Restock>("Restocks");
            restockItemFromList.CollectionEntityParameter<ItemLocationForRestockView>("entities");
            restockItemFromList.CollectionEntityParameter<SerializedItemInstanceView>("serializedItemInstances");
            restockItemFromList.Parameter<string>("transactionId").Optional();
            restockItemFromList.CollectionParameter<VendingTransaction>("dataContext").Optional();

            var commentForRestockItems = restockActions.EntityType.Collection.Action("Comment");
            commentForRestockItems.Parameter<string>("comment");
            commentForRestockItems.Parameter<string>("transactionId").Optional();
            commentForRestockItems.CollectionParameter<string>("itemIds");

            // Finish requires the transactionId used by the preceding restock calls, and declares
            // no return value.
            var finishRestockItemActions = restockActions.EntityType.Collection.Action("Finish");
            finishRestockItemActions.Parameter<string>("transactionId").Required();

            var scrapItemActions = model.EntitySet<Scrap>("Scraps");
            // Scrap PostMany accepts an optional transactionId, unlike the ItemActions PostMany,
            // which takes only entities.
            var scrapPostMany = scrapItemActions.EntityType.Collection.Action("PostMany");
            scrapPostMany.ReturnsCollectionFromEntitySet<Scrap>("Scraps");
            scrapPostMany.CollectionEntityParameter<Scrap>("entities");
            scrapPostMany.Parameter<string>("transactionId").Optional();

            // Keys for the pick, recycle and assignment views that later operations return from
            // entity sets. ItemRestockWithoutOrderView and LocationForRecycleView use
            // non-conventional key names.
            model.EntityType<AvailableForPickView>().HasKey(view => view.Id);
            model.EntityType<LocationForRecycleView>().HasKey(view => view.LocationId);
            model.EntityType<PicksForUserView>().HasKey(view => view.Id);
            model.EntityType<PicksForItemView>().HasKey(view => view.Id);
            model.EntityType<ItemLocationAsssigmentForListView>().HasKey(view => view.Id);
            model.EntityType<ItemRestockWithoutOrderView>().HasKey(view => view.ItemId);
            
            // AvailableForPick, NotAssignedItemsForPick and GetItemById all return
            // AvailableForPickView rows. The definitionIds filter is optional on each, and
            // GetItemById additionally requires one itemId.
            var availableForPick = model.EntityType<Item>().Collection.Action("AvailableForPick");
            availableForPick.ReturnsCollectionFromEntitySet<AvailableForPickView>("AvailableForPickView");
            availableForPick.CollectionParameter<string>("definitionIds").Optional();
            availableForPick.Parameter<string>("locationId").Optional();
            var getNotAssignedItemsForPick = model.EntityType<Item>().Collection.Action("NotAssignedItemsForPick");
            getNotAssignedItemsForPick.ReturnsCollectionFromEntitySet<AvailableForPickView>("AvailableForPickView");
            getNotAssignedItemsForPick.CollectionParameter<string>("definitionIds").Optional();
            var getItemById = model.EntityType<Item>().Collection.Action("GetItemById");
            getItemById.ReturnsCollectionFromEntitySet<AvailableForPickView>("AvailableForPickView");
            getItemById.CollectionParameter<string>("definitionIds").Optional();
            getItemById.Parameter<string>("itemId").Required();
            getItemById.Parameter<string>("locationId").Optional();
            model.EntityType<Item>().Collection.Action("GetPicksForUser")
                .ReturnsCollectionFromEntitySet<PicksForUserView>("PicksForUserView");
            // GetPicksForItem is bound to Pick rather than Item, even though it filters by a
            // required itemId.
            var getPicksForItem = model.EntityType<Pick>().Collection
                .Action("GetPicksForItem");
            getPicksForItem.ReturnsCollectionFromEntitySet<PicksForItemView>("PicksForItemView");
            getPicksForItem.Parameter<string>("itemId").Required();
            // GetItemPicksInfo takes one required structured PickInfoParameter named data and
            // returns a single ItemPicksInfoView.
            var getItemPicksInfo = model.EntityType<Pick>().Collection.Action("GetItemPicksInfo").Returns<ItemPicksInfoView>();
            getItemPicksInfo.Parameter<PickInfoParameter>("data").Required();
            model.EntityType<Item>().Collection.Action("GetItemLocationAsssigmentForListView").ReturnsCollectionFromEntitySet<ItemLocationAsssigmentForListView>("ItemLocationAsssigmentForListView");

            // Registers eight Item collection actions that share one signature: itemId plus
            // definitionIds, returning rows from the ItemRelationAvailableForPickView set. Adding
            // a name to this array adds another action with that exact shape.
            foreach (var action in new[]
                {
                    "SparePartsForPick", "MasterSparePartsForPick", "AlternativeItemsForPick",
                    "MasterAlternativeItemsForPick", "MatchingItemsForPick",
                    "AssembliesForPick", "AssemblyItemsForPick", "HiddenAssemblyItemsForPick",
                })
            {
                // Each pass creates a new action; the set named in the next line is created on the
                // first pass and reused on the later ones.
                var itemAction = model.EntityType<Item>().Collection.Action(action);
                itemAction.ReturnsCollectionFromEntitySet<ItemRelationAvailableForPickView>("ItemRelationAvailableForPickView");
                itemAction.Parameter<string>("itemId");
                itemAction.CollectionParameter<string>("definitionIds");
            }

            // RelationsSummary takes the same inputs as the relation actions above but returns a
            // single ItemRelationSummaryView.
            var getRelationsSummary = model.EntityType<Item>().Collection.Action("RelationsSummary");
            getRelationsSummary.Returns<ItemRelationSummaryView>();
            getRelationsSummary.Parameter<string>("itemId");
            getRelationsSummary.CollectionParameter<string>("definitionIds");

            model.EntityType<Item>().Collection.Action("AreMatchingItemsAvailable")
                .Returns<bool>().Parameter<string>("itemId").Required();

            // typeOfReturn is a string, not one of the registered enums, and filterByUser is a
            // boolean flag.
            var getPickForReturn = model.EntityType<Pick>().Collection.Action("AvailablePicksForReturn");
            getPickForReturn.ReturnsCollectionFromEntitySet<AvailablePickForReturnView>("AvailablePickForReturnView");
            getPickForReturn.Parameter<string>("typeOfReturn");
            getPickForReturn.Parameter<bool>("filterByUser");

            // Because Image is a function, the item id goes in the URL: GET
            // ~/Items/Stock.DailyUse.Image(itemId='i1').
            var getItemPhoto = model.EntityType<Item>().Collection.Function("Image").Returns<System.Web.Http.IHttpActionResult>();
            getItemPhoto.Parameter<string>("itemId").Required();

            // Location assignments are required; a device assignment and serialized instances may
            // be sent along in the same request.
            var createAssignments = model.EntityType<Item>().Collection.Action("PostManyAssignments");
            createAssignments.CollectionEntityParameter<ItemLocationAssignmentView>("locationAssignments").Required();
            createAssignments.EntityParameter<ItemDeviceAssignmentView>("deviceAssignment").Optional();
            createAssignments.CollectionEntityParameter<SerializedItemInstanceView>("serializedItemInstances").Optional();

            var getSerializedOverview = model.EntityType<Item>().Collection.Action("SerializedOverview").Returns<SerializedItemInstanceOverview>();
            getSerializedOverview.Parameter<string>("itemId");

            // CreateList exists on Pick, Return and Restock, each returning a LocationsListView
            // typed to its own location view. Return's list additionally requires a typeOfReturn
            // and the picks being returned.
            var createPickAction = model.EntityType<Pick>().Collection.Action("CreateList");
            createPickAction.Returns<LocationsListView<ItemLocationForPickView>>();
            createPickAction.CollectionEntityParameter<AvailableForPickView>("list");

            var createReturnAction = model.EntityType<Return>().Collection.Action("CreateList");
            createReturnAction.Returns<LocationsListView<ItemLocationForReturnView>>();
            createReturnAction.Parameter<string>("typeOfReturn").Required();
            createReturnAction.CollectionParameter<PickForReturnView>("picks").Required();

            // UpdateList on Return and Restock takes edited location rows and the transactionId of
            // the list being changed.
            var updateReturnAction = model.EntityType<Return>().Collection.Action("UpdateList");
            updateReturnAction.Returns<LocationsListView<ItemLocationForReturnView>>();
            updateReturnAction.CollectionEntityParameter<ItemLocationForReturnView>("locations");
            updateReturnAction.Parameter<string>("transactionId");

            var createRestockAction = model.EntityType<Restock>().Collection.Action("CreateList");
            createRestockAction.Returns<LocationsListView<ItemLocationForRestockView>>();
            createRestockAction.CollectionEntityParameter<ItemRestockQuantity>("items");

            var updateRestockAction = model.EntityType<Restock>().Collection.Action("UpdateList");
            updateRestockAction.Returns<LocationsListView<ItemLocationForRestockView>>();
            updateRestockAction.CollectionEntityParameter<ItemLocationForRestockView>("locations");
            updateRestockAction.Parameter<string>("transactionId");

            // The Item-bound ItemQuantitiesForRestock marks its items parameter as required and
            // passes them as entity parameters.
            var getItemQuantityForRestockAction = model.EntityType<Item>().Collection.Action("ItemQuantitiesForRestock");
            getItemQuantityForRestockAction.ReturnsCollectionFromEntitySet<ItemAvailableQuantity>("ItemAvailableQuantity");
            getItemQuantityForRestockAction.CollectionEntityParameter<ItemRestockQuantity>("items").Required();

            // Create takes string keys and returns the created inventories; GetSummary returns one
            // inventory for an id.
            var clientInventories = model.EntitySet<ClientInventory>("Inventories");
            clientInventories.EntityType.Collection
                .Action("Create")
                .ReturnsCollectionFromEntitySet<ClientInventory>("Inventories")
                .CollectionParameter<string>("keys");
            clientInventories.EntityType.Collection
                .Action("GetSummary")
                .ReturnsFromEntitySet<ClientInventory>("Inventories")
                .Parameter<string>("id");

            // Inventory items support bulk posting with the same entities shape as the other
            // PostMany actions.
            var inventoryItems = model.EntitySet<ClientInventoryItem>("InventoryItems");
            inventoryItems.EntityType.Collection
                .Action("PostMany")
                .ReturnsCollectionFromEntitySet<ClientInventoryItem>("InventoryItems")
                .CollectionEntityParameter<ClientInventoryItem>("entities");

            // Domain lookups are exposed as StockLookups, keyed explicitly on Id.
            model.EntitySet<Domain.Model.Lookup>("StockLookups").EntityType.HasKey(t => t.Id);

            // The convention pass runs here: it adds types reachable from registered ones, applies
            // key conventions, and produces the final immutable model. An entity type left without
            // a key makes this call throw.
            return model.GetEdmModel();
        }
    }
}
