/*
 * Builds a synchronization data-transfer context by taking one optional storage per entity type
 * and registering an entity configuration for each storage that is supplied. Which entity types
 * end up in the context therefore depends only on which constructor arguments are non-null. Most
 * registrations pair the storage with a new EmptyValidationService of the matching type. The pick,
 * pick cost allocation and returned-quantity configurations take only the storage and have
 * AddedFromVersion applied before registration. The customer-settings and translation-entry
 * storages are wrapped in adapter storages first. The nested builders hold one read-only
 * collection per entity type and report emptiness and a total record count; one builder starts
 * with null collections, the other with empty lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Synchronization.Infrastructure.AccessControl;
using Eldatix.TorvaNia.Synchronization.Infrastructure.MasterData;
using Eldatix.TorvaNia.Synchronization.Infrastructure.Settings;
using Eldatix.TorvaNia.Synchronization.Infrastructure.Stock;
using Eldatix.TorvaNia.Synchronization.Infrastructure.Translations;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    /// <summary>
    /// All registration happens in the constructor, so what this context contains is fixed once the
    /// object exists. The class also hosts the builder types below, which carry the same set of
    /// entity types as the constructor's storages.
    /// </summary>
    public class SynchronizationDataTransferContext : DataTransferContextBase
    {
        /// <summary>
        /// Any parameter may be null: a null storage skips its block, so that entity type is left
        /// out of the context instead of causing an exception. Registration follows the order of
        /// the if blocks, not the parameter order. For example, assemblyItemRelationStorage is near
        /// the end of the parameter list but is registered straight after the cost allocation
        /// structures. Where a new block is placed therefore decides its registration position,
        /// whatever position its parameter has. The string "Stock" is passed unchanged to the base
        /// constructor.
        /// </summary>
        public SynchronizationDataTransferContext(IDataTransferStorage<Eldatix.TorvaNia.Stock.Stock> stockStorage,
            IDataTransferStorage<Device> deviceStorage,
            IDataTransferStorage<StorageDevice> storagDeviceStorage,
            IDataTransferStorage<StorageModule> storageModuleStorage,
            IDataTransferStorage<StockLocation> stockLocationStorage,
            IDataTransferStorage<ItemDeviceAssignment> itemDeviceAssignmentStorage,
            IDataTransferStorage<ItemLocationAssignment> itemLocationAssignmentStorage,
            IDataTransferStorage<Item> itemStorage,
            IDataTransferStorage<CostAllocationSet> costAllocationSetStorage,
            IDataTransferStorage<CostAllocationDefinition> costAllocationDefinitionStorage,
            IDataTransferStorage<CostAllocationLevelType> costAllocationLevelTypeStorage,
            IDataTransferStorage<CostAllocationLevel> costAllocationLevelStorage,
            IDataTransferStorage<CostAllocationInstance> costAllocationInstanceStorage,
            IDataTransferStorage<CostAllocationStructure> costAllocationStructureStorage,
            IDataTransferStorage<CustomerSettingsView> customerStorage,
            IDataTransferStorage<UserView> usersStorage,
            IDataTransferStorage<UserGroupView> userGroupsStorage,
            IDataTransferStorage<UserKey> userKeysStorage,
            IDataTransferStorage<AccessPermissionView> permissionStorage,
            IDataTransferStorage<StockAcl> stockAclStorage,
            IDataTransferStorage<DeviceAcl> deviceAclStorage,
            IDataTransferStorage<StorageDeviceAcl> storageDeviceAclStorage,
            IDataTransferStorage<ItemAcl> itemAclStorage,
            IDataTransferStorage<CostAllocationSetAcl> costAllocationSetAclStorage,
            IDataTransferStorage<EntityPermission> entityPermissions,
            IDataTransferStorage<ShopFloorPrivileges> sfiPrivileges,
            IDataTransferStorage<ItemActionList> itemActionLists,
            IDataTransferStorage<ItemActionListAcl> itemActionListAclStorage,
            IDataTransferStorage<ItemAction> itemActions,
            IDataTransferStorage<SerializedItemInstance> serilizedItems,
            IDataTransferStorage<SerializedItemDocument> serilizedItemDocuments,
            IDataTransferStorage<SerializedItemInstanceComment> serializedItemComments,
            IDataTransferStorage<SparePartRelation> sparePartRelations,
            IDataTransferStorage<PickQuantityRestriction> pickQuantityRestrictionStorage,
            IDataTransferStorage<TimePeriodQuantityRestriction> timePeriodQuantityRestrictionStorage,
            IDataTransferStorage<ShiftQuantityRestriction> shiftQuantityRestrictionStorage,
            IDataTransferStorage<Eldatix.TorvaNia.Stock.DailyUse.SettingsView> stockSettingsDataTransferStorage,
            IDataTransferStorage<Eldatix.TorvaNia.AccessControl.DailyUse.SettingsView> accessControlSettingsDataTransferStorage ,
            IDataTransferStorage<Document> documentsStorage,
            IDataTransferStorage<ItemCategory> itemCategoryStorage,
            IDataTransferStorage<VendorSettings> vendorsSettingsStorage,
            IDataTransferStorage<ManufacturerSettings> manufacturerSettingsStore,
            IDataTransferStorage<TranslationEntry> translationEntryStorage,
            IDataTransferStorage<ItemTranslation> itemTranslationStorage,
            IDataTransferStorage<ItemNotification> itemNotificationStorage,
            IDataTransferStorage<CodeEntity> codeEntityStorage,
            IDataTransferStorage<AssemblyItemRelation> assemblyItemRelationStorage,
            IDataTransferStorage<Pick> pickStorage,
            IDataTransferStorage<PickCostAllocation> pickCostAllocationStorage,
            IDataTransferStorage<ReturnedQuantity> returnedQuantityStorage,
            IDataTransferStorage<CustomField> customFieldStorage,
            IDataTransferStorage<CustomFieldListItem> customFieldListItemStorage,
            IDataTransferStorage<ItemCustomFieldValue> itemCustomFieldValueStorage,
            IDataTransferStorage<StockCustomFieldValue> stockCustomFieldValueStorage,
            IDataTransferStorage<SerializedItemInstanceCustomFieldValue> serializedItemInstanceCustomFieldValueStorage
        ) : base("Stock")
        {
            // Every block below follows this pattern: test the storage for null, wrap it in the
            // configuration for that entity type together with a fresh validation service typed on
            // the same entity, and hand the result to RegisterEntity. Each non-null storage
            // creates its own configuration and validation service, and nothing is shared between
            // blocks.
            if (stockStorage != null)
            {
                // The entity type is written with its full namespace because, inside
                // Eldatix.TorvaNia.Synchronization.Infrastructure, the simple name Stock would
                // resolve to the Synchronization.Infrastructure.Stock namespace rather than to the
                // entity class.
                RegisterEntity(new StockEntityConfiguration(stockStorage, new EmptyValidationService<Eldatix.TorvaNia.Stock.Stock>()));
            }

            if (deviceStorage != null)
            {
                RegisterEntity(new DeviceEntityConfiguration(deviceStorage, new EmptyValidationService<Device>()));
            }

            if (storagDeviceStorage != null)
            {
                RegisterEntity(new StorageDeviceEntityConfiguration(storagDeviceStorage,
                    new EmptyValidationService<StorageDevice>()));
            }

            if (storageModuleStorage != null)
            {
                RegisterEntity(new StorageModuleEntityConfiguration(storageModuleStorage,
                    new EmptyValidationService<StorageModule>()));
            }

            if (stockLocationStorage != null)
            {
                RegisterEntity(new StockLocationEntityConfiguration(stockLocationStorage,
                    new EmptyValidationService<StockLocation>()));
            }

            if (itemDeviceAssignmentStorage != null)
            {
                RegisterEntity(new ItemDeviceAssignmentEntityConfiguration(itemDeviceAssignmentStorage,
                    new EmptyValidationService<ItemDeviceAssignment>()));
            }

            if (itemLocationAssignmentStorage != null)
            {
                RegisterEntity(new ItemLocationAssignmentEntityConfiguration(itemLocationAssignmentStorage,
                    new EmptyValidationService<ItemLocationAssignment>()));
            }

            if (itemStorage != null)
            {
                RegisterEntity(new ItemEntityConfiguration(itemStorage, new EmptyValidationService<Item>()));
            }

            // The cost allocation types are registered in sequence: sets, definitions, level
            // types, levels, instances and structures. Assembly item relations follow them, and
            // the ACL types come after that.
            if (costAllocationSetStorage != null)
            {
                RegisterEntity(new CostAllocationSetEntityConfiguration(costAllocationSetStorage,
                    new EmptyValidationService<CostAllocationSet>()));
            }

            if (costAllocationDefinitionStorage != null)
            {
                RegisterEntity(new CostAllocationDefinitionEntityConfiguration(costAllocationDefinitionStorage,
                    new EmptyValidationService<CostAllocationDefinition>()));
            }

            if (costAllocationLevelTypeStorage != null)
            {
                RegisterEntity(new CostAllocationLevelTypeEntityConfiguration(costAllocationLevelTypeStorage,
                    new EmptyValidationService<CostAllocationLevelType>()));
            }

            if (costAllocationLevelStorage != null)
            {
                RegisterEntity(new CostAllocationLevelEntityConfiguration(costAllocationLevelStorage,
                    new EmptyValidationService<CostAllocationLevel>()));
            }

            if (costAllocationInstanceStorage != null)
            {
                RegisterEntity(new CostAllocationInstanceEntityConfiguration(costAllocationInstanceStorage,
                    new EmptyValidationService<CostAllocationInstance>()));
            }

            if (costAllocationStructureStorage != null)
            {
                RegisterEntity(new CostAllocationStructureEntityConfiguration(costAllocationStructureStorage,
                    new EmptyValidationService<CostAllocationStructure>()));
            }

            if (assemblyItemRelationStorage != null)
            {
                RegisterEntity(new AssemblyItemRelationEntityConfiguration(assemblyItemRelationStorage,
                    new EmptyValidationService<AssemblyItemRelation>()));
            }

            // The ACL configurations for stocks, devices, storage devices, items, item action
            // lists and cost allocation sets form one group here, before the user, group,
            // permission and key views. Item action list ACLs are registered in this group, before
            // the item action lists themselves, which are registered further down.
            if (stockAclStorage != null)
            {
                RegisterEntity(new StockAclEntityConfiguration(stockAclStorage, new EmptyValidationService<StockAcl>()));
            }

            if (deviceAclStorage != null)
            {
                RegisterEntity(new DeviceAclEntityConfiguration(deviceAclStorage,
                    new EmptyValidationService<DeviceAcl>()));
            }

            if (storageDeviceAclStorage != null)
            {
                RegisterEntity(new StorageDeviceAclEntityConfiguration(storageDeviceAclStorage,
                    new EmptyValidationService<StorageDeviceAcl>()));
            }

            if (itemAclStorage != null)
            {
                RegisterEntity(new ItemAclEntityConfiguration(itemAclStorage, new EmptyValidationService<ItemAcl>()));
            }

            if (itemActionListAclStorage != null)
            {
                RegisterEntity(new ItemActionListAclEntityConfiguration(itemActionListAclStorage,
                    new EmptyValidationService<ItemActionListAcl>()));
            }

            if (costAllocationSetAclStorage != null)
            {
                RegisterEntity(new CostAllocationSetAclEntityConfiguration(costAllocationSetAclStorage,
                    new EmptyValidationService<CostAllocationSetAcl>()));
            }

            // entityPermissions and sfiPrivileges are storages like the others even though their
            // names lack the Storage suffix. They feed configurations for EntityPermission and
            // ShopFloorPrivileges respectively.
            if (entityPermissions != null)
            {
                RegisterEntity(new EntityPermissionEntityConfiguration(entityPermissions, new EmptyValidationService<EntityPermission>()));
            }

            if (sfiPrivileges != null)
            {
                RegisterEntity(new ShopFloorPrivilegesEntityConfiguration(sfiPrivileges, new EmptyValidationService<ShopFloorPrivileges>()));
            }
            
            // Customer settings are not registered on CustomerSettingsView directly. The storage
            // is wrapped in CustomerSettingsViewWrapperDataTransferStorage, and both the
            // configuration and the validation service are typed on CustomerSettingsViewWrapper.
            // All three types are nested in ImagesDataTransferContext, so a change to them affects
            // this context as well.
            if (customerStorage != null)
            {
                RegisterEntity(new ImagesDataTransferContext.CustomerSettingsViewWrapperEntityConfiguration(
                    new ImagesDataTransferContext.CustomerSettingsViewWrapperDataTransferStorage(customerStorage),
                    new EmptyValidationService<ImagesDataTransferContext.CustomerSettingsViewWrapper>()));
            }

            if (usersStorage != null)
            {
                RegisterEntity(new UserViewEntityConfiguration(usersStorage, new EmptyValidationService<UserView>()));
            }

            if (userGroupsStorage != null)
            {
                RegisterEntity(new UserGroupViewEntityConfiguration(userGroupsStorage,
                    new EmptyValidationService<UserGroupView>()));
            }

            // The configuration's name, UserPermissionsViewEntityConfiguration, does not follow
            // the entity type's name here: the storage holds AccessPermissionView records, and the
            // validation service is typed on that same entity.
            if (permissionStorage != null)
            {
                RegisterEntity(new UserPermissionsViewEntityConfiguration(permissionStorage,
                    new EmptyValidationService<AccessPermissionView>()));
            }

            if (userKeysStorage != null)
            {
                RegisterEntity(new UserKeyEntityConfiguration(userKeysStorage, new EmptyValidationService<UserKey>()));
            }

            // Item actions are registered before item action lists, the reverse of their parameter
            // order. The serialized item instances, documents and comments come next, followed by
            // spare part relations.
            if (itemActions != null)
            {
                RegisterEntity(
                    new ItemActionEntityConfiguration(itemActions, new EmptyValidationService<ItemAction>()));
            }

            if (itemActionLists != null)
            {
                RegisterEntity(new ItemActionListEntityConfiguration(itemActionLists,
                    new EmptyValidationService<ItemActionList>()));
            }

            if (serilizedItems != null)
            {
                RegisterEntity(new SerializedItemInstanceEntityConfiguration(serilizedItems,
                    new EmptyValidationService<SerializedItemInstance>()));
            }

            if (serilizedItemDocuments != null)
            {
                RegisterEntity(new SerializedItemDocumentEntityConfiguration(serilizedItemDocuments,
                    new EmptyValidationService<SerializedItemDocument>()));
            }

            if (serializedItemComments != null)
            {
                RegisterEntity(new SerializedItemInstanceCommentEntityConfiguration(serializedItemComments,
                    new EmptyValidationService<SerializedItemInstanceComment>()));
            }

            if (sparePartRelations != null)
            {
                RegisterEntity(new SparePartRelationEntityConfiguration(sparePartRelations,
                    new EmptyValidationService<SparePartRelation>()));
            }

            // The pick, time-period and shift quantity restrictions are three separate entity
            // types, each with its own storage, configuration and validation service. Passing null
            // for one leaves the other two registered.
            if (pickQuantityRestrictionStorage != null)
            {
                RegisterEntity(new PickQuantityRestrictionEntityConfiguration(pickQuantityRestrictionStorage,
                    new EmptyValidationService<PickQuantityRestriction>()));
            }

            if (timePeriodQuantityRestrictionStorage != null)
            {
                RegisterEntity(new TimePeriodQuantityRestrictionEntityConfiguration(
                    timePeriodQuantityRestrictionStorage,
                    new EmptyValidationService<TimePeriodQuantityRestriction>()));
            }

            if (shiftQuantityRestrictionStorage != null)
            {
                RegisterEntity(new ShiftQuantityRestrictionEntityConfiguration(shiftQuantityRestrictionStorage,
                    new EmptyValidationService<ShiftQuantityRestriction>()));
            }

            // Two different SettingsView types share a simple name, one from Stock.DailyUse and
            // one from AccessControl.DailyUse. The full namespaces here and at the next block keep
            // each configuration and validation service on the right type.
            if (stockSettingsDataTransferStorage != null)
            {
                RegisterEntity(new StockSettingsViewEntityConfiguration(stockSettingsDataTransferStorage,
                    new EmptyValidationService<Eldatix.TorvaNia.Stock.DailyUse.SettingsView>()));
            }

            if (accessControlSettingsDataTransferStorage != null)
            {
                RegisterEntity(new AccessControlSettingsViewEntityConfiguration(accessControlSettingsDataTransferStorage,
                    new EmptyValidationService<Eldatix.TorvaNia.AccessControl.DailyUse.SettingsView>()));
            }

            if (documentsStorage != null)
            {
                RegisterEntity(new DocumentEntityConfiguration(documentsStorage,
                    new EmptyValidationService<Document>()));
            }

            if (itemCategoryStorage != null)
            {
                RegisterEntity(new ItemCategoryEntityConfiguration(itemCategoryStorage,
                    new EmptyValidationService<ItemCategory>()));
            }

            if (vendorsSettingsStorage != null)
            {
                RegisterEntity(new VendorSettingsEntityConfiguration(vendorsSettingsStorage,
                    new EmptyValidationService<VendorSettings>()));
            }

            if (manufacturerSettingsStore != null)
            {
                RegisterEntity(new ManufacturerSettingsEntityConfiguration(manufacturerSettingsStore,
                    new EmptyValidationService<ManufacturerSettings>()));
            }

            // Translation entries are adapted the same way as customer settings:
            // TranslationWrapperDataTransferStorage wraps the TranslationEntry storage, so the
            // configuration and validation service work on TranslationWrapper rather than on
            // TranslationEntry.
            if (translationEntryStorage != null)
            {
                RegisterEntity(new TranslationWrapperEntityConfiguration(
                    new TranslationWrapperDataTransferStorage(translationEntryStorage),
                    new EmptyValidationService<TranslationWrapper>()));
            }

            if (itemTranslationStorage != null)
            {
                RegisterEntity(new ItemTranslationConfiguration(itemTranslationStorage,
                    new EmptyValidationService<ItemTranslation>()));
            }

            if (itemNotificationStorage != null)
            {
                RegisterEntity(new ItemNotificationEntityConfiguration(itemNotificationStorage,
                    new EmptyValidationService<ItemNotification>()));
            }

            if (codeEntityStorage != null)
            {
                RegisterEntity(new CodeEntityConfiguration(codeEntityStorage,
                    new EmptyValidationService<CodeEntity>()));
            }

            // Unlike the blocks above, this configuration is built from the storage alone, with no
            // validation service. AddedFromVersion is called on it, and the value that call
            // returns is what RegisterEntity receives.
            if (pickStorage != null)
            {
                RegisterEntity(new PickEntityConfiguration(pickStorage)
                    .AddedFromVersion(new Version(1, 43, 0, 2714)));
            }

            // This block uses the same Version literal as the pick block. The two are separate
            // Version instances with equal values, so changing one literal without the other gives
            // picks and pick cost allocations different values.
            if (pickCostAllocationStorage != null)
            {
                RegisterEntity(new PickCostAllocationEntityConfiguration(pickCostAllocationStorage)
                    .AddedFromVersion(new Version(1, 43, 0, 2714)));
            }

            // The version for returned quantities is not written here. It is read from the static
            // ReturnedQuantityEntityConfiguration.FromVersion, so it is changed in that class
            // rather than in this constructor.
            if (returnedQuantityStorage != null)
            {
                RegisterEntity(
                    new ReturnedQuantityEntityConfiguration(returnedQuantityStorage).AddedFromVersion(
                        ReturnedQuantityEntityConfiguration.FromVersion));
            }
            
            // The custom field types are registered last. The field definitions and their list
            // items come first, then the values attached to items, stocks and serialized item
            // instances.
            if (customFieldStorage != null)
            {
                RegisterEntity(new CustomFieldEntityConfiguration(customFieldStorage,
                    new EmptyValidationService<CustomField>()));
            }

            if (customFieldListItemStorage != null)
            {
                RegisterEntity(new CustomFieldListItemEntityConfiguration(customFieldListItemStorage,
                    new EmptyValidationService<CustomFieldListItem>()));
            }

            if (itemCustomFieldValueStorage != null)
            {
                RegisterEntity(new ItemCustomFieldValueEntityConfiguration(itemCustomFieldValueStorage,
                    new EmptyValidationService<ItemCustomFieldValue>()));
            }

            if (stockCustomFieldValueStorage != null)
            {
                RegisterEntity(new StockCustomFieldValueEntityConfiguration(stockCustomFieldValueStorage,
                    new EmptyValidationService<StockCustomFieldValue>()));
            }

            if (serializedItemInstanceCustomFieldValueStorage != null)
            {
                RegisterEntity(new SerializedItemInstanceCustomFieldValueEntityConfiguration(serializedItemInstanceCustomFieldValueStorage,
                    new EmptyValidationService<SerializedItemInstanceCustomFieldValue>()));
            }
        }


        /// <summary>
        /// Holds one publicly settable IReadOnlyCollection per entity type that the outer
        /// constructor accepts, with matching element types. The two sealed subclasses differ only
        /// in what the collections start as. Because the setters are public, callers can replace
        /// any collection wholesale, including with null.
        /// </summary>
        public abstract class ContextBuilder
        {
            /// <summary>
            /// Any of these properties may be null. IsEmpty and TotalCount both treat a null
            /// collection the same as an empty one, so null is a valid "nothing of this type"
            /// value.
            /// </summary>
            public IReadOnlyCollection<Eldatix.TorvaNia.Stock.Stock> Stocks { get; set; }
            public IReadOnlyCollection<Device> Devices { get; set; }
            public IReadOnlyCollection<StorageDevice> StorageDevices { get; set; }
            public IReadOnlyCollection<StorageModule> StorageModules { get; set; }
            public IReadOnlyCollection<StockLocation> StockLocations { get; set; }
            public IReadOnlyCollection<ItemDeviceAssignment> ItemDeviceAssignments { get; set; }
            public IReadOnlyCollection<ItemLocationAssignment> ItemLocationAssignments { get; set; }
            public IReadOnlyCollection<Item> Items { get; set; }
            public IReadOnlyCollection<CostAllocationSet> CostAllocationSets { get; set; }
            public IReadOnlyCollection<CostAllocationDefinition> CostAllocationDefinitions { get; set; }
            public IReadOnlyCollection<CostAllocationLevelType> CostAllocationLevelTypes { get; set; }
            public IReadOnlyCollection<CostAllocationLevel> CostAllocationLevels { get; set; }
            public IReadOnlyCollection<CostAllocationInstance> CostAllocationInstances { get; set; }
            public IReadOnlyCollection<CostAllocationStructure> CostAllocationStructures { get; set; }
            public IReadOnlyCollection<CustomerSettingsView> Customers { get; set; }
            public IReadOnlyCollection<UserView> Users { get; set; }
            public IReadOnlyCollection<UserGroupView> UserGroups { get; set; }
            public IReadOnlyCollection<UserKey> UserKeys { get; set; }
            public IReadOnlyCollection<AccessPermissionView> Permissions { get; set; }
            public IReadOnlyCollection<StockAcl> StockAcls { get; set; }
            public IReadOnlyCollection<DeviceAcl> DeviceAcls { get; set; }
            public IReadOnlyCollection<StorageDeviceAcl> StorageDeviceAcls { get; set; }
            public IReadOnlyCollection<ItemAcl> ItemAcls { get; set; }
            public IReadOnlyCollection<CostAllocationSetAcl> CostAllocationSetAcls { get; set; }
            public IReadOnlyCollection<EntityPermission> EntityPermissions { get; set; }
            /// <summary>
            /// SfiPrivileges holds ShopFloorPrivileges records and pairs with the sfiPrivileges
            /// constructor parameter.
            /// </summary>
            public IReadOnlyCollection<ShopFloorPrivileges> SfiPrivileges { get; set; }
            public IReadOnlyCollection<ItemActionList> ItemActionLists { get; set; }
            public IReadOnlyCollection<ItemActionListAcl> ItemActionListAcls { get; set; }
            public IReadOnlyCollection<ItemAction> ItemActions { get; set; }
            public IReadOnlyCollection<SerializedItemInstance> SerializedItems { get; set; }
            public IReadOnlyCollection<SerializedItemDocument> SerializedItemDocuments { get; set; }
            public IReadOnlyCollection<SerializedItemInstanceComment> SerializedItemComments { get; set; }
            public IReadOnlyCollection<SparePartRelation> SparePartRelations { get; set; }
            public IReadOnlyCollection<PickQuantityRestriction> PickQuantityRestrictions { get; set; }
            public IReadOnlyCollection<TimePeriodQuantityRestriction> TimePeriodQuantityRestrictions { get; set; }
            public IReadOnlyCollection<ShiftQuantityRestriction> ShiftQuantityRestrictions { get; set; }
            /// <summary>
            /// StockSettingsDataTransfers and AccessControlSettings hold the two distinct
            /// SettingsView types, from Stock.DailyUse and AccessControl.DailyUse respectively, so
            /// records of one cannot be placed in the other.
            /// </summary>
            public IReadOnlyCollection<Eldatix.TorvaNia.Stock.DailyUse.SettingsView> StockSettingsDataTransfers { get; set; }
            public IReadOnlyCollection<Eldatix.TorvaNia.AccessControl.DailyUse.SettingsView> AccessControlSettings { get; set; }
            public IReadOnlyCollection<Document> Documents { get; set; }
            public IReadOnlyCollection<ItemCategory> ItemCategories { get; set; }
            public IReadOnlyCollection<VendorSettings> VendorSettings { get; set; }
            public IReadOnlyCollection<ManufacturerSettings> ManufacturerSettings { get; set; }
            public IReadOnlyCollection<TranslationEntry> TranslationEntries { get; set; }
            public IReadOnlyCollection<ItemTranslation> ItemTranslations { get; set; }
            public IReadOnlyCollection<ItemNotification> ItemNotifications { get; set; }
            public IReadOnlyCollection<CodeEntity> CodeEntities { get; set; }
            public IReadOnlyCollection<AssemblyItemRelation> AssemblyItemRelations { get; set; }
            public IReadOnlyCollection<Pick> Picks { get; set; }
            public IReadOnlyCollection<PickCostAllocation> PickCostAllocations { get; set; }
            public IReadOnlyCollection<ReturnedQuantity> ReturnedQuantities { get; set; }
            public IReadOnlyCollection<CustomField> CustomFields { get; set; }
            public IReadOnlyCollection<CustomFieldListItem> CustomFieldListItems { get; set; }
            public IReadOnlyCollection<ItemCustomFieldValue> ItemCustomFieldValues { get; set; }
            public IReadOnlyCollection<StockCustomFieldValue> StockCustomFieldValues { get; set; }
            public IReadOnlyCollection<SerializedItemInstanceCustomFieldValue> SerializedItemInstanceCustomFieldValues { get; set; }
            
            /// <summary>
            /// True only when every collection is null or has no elements. The &amp;&amp; chain
            /// stops at the first collection that has an element. For example, if every property is
            /// null, or Items is an empty list and the rest are null, the result is true. If Picks
            /// holds one pick, the result is false. A property added to this class has to be added
            /// to this chain, or its contents will not make the builder count as non-empty.
            /// </summary>
            public virtual bool IsEmpty =>
                (Stocks == null || !Stocks.Any())
                && (Devices == null || !Devices.Any())
                && (StorageDevices == null || !StorageDevices.Any())
                && (StorageModules == null || !StorageModules.Any())
                && (StockLocations == null || !StockLocations.Any())
                && (ItemDeviceAssignments == null || !ItemDeviceAssignments.Any())
                && (ItemLocationAssignments == null || !ItemLocationAssignments.Any())
                && (Items == null || !Items.Any())
                && (CostAllocationSets == null || !CostAllocationSets.Any())
                && (CostAllocationDefinitions == null || !CostAllocationDefinitions.Any())
                && (CostAllocationLevelTypes == null || !CostAllocationLevelTypes.Any())
                && (CostAllocationLevels == null || !CostAllocationLevels.Any())
                && (CostAllocationInstances == null || !CostAllocationInstances.Any())
                && (CostAllocationStructures == null || !CostAllocationStructures.Any())
                && (Customers == null || !Customers.Any())
                && (Users == null || !Users.Any())
                && (UserGroups == null || !UserGroups.Any())
                && (UserKeys == null || !UserKeys.Any())
                && (Permissions == null || !Permissions.Any())
                && (StockAcls == null || !StockAcls.Any())
                && (DeviceAcls == null || !DeviceAcls.Any())
                && (StorageDeviceAcls == null || !StorageDeviceAcls.Any())
                && (ItemAcls == null || !ItemAcls.Any())
                && (CostAllocationSetAcls == null || !CostAllocationSetAcls.Any())
                && (EntityPermissions == null || !EntityPermissions.Any())
                && (SfiPrivileges == null || !SfiPrivileges.Any())
                && (ItemActionLists == null || !ItemActionLists.Any())
                && (ItemActionListAcls == null || !ItemActionListAcls.Any())
                && (ItemActions == null || !ItemActions.Any())
                && (SerializedItems == null || !SerializedItems.Any())
                && (SerializedItemDocuments == null || !SerializedItemDocuments.Any())
                && (SerializedItemComments == null || !SerializedItemComments.Any())
                && (SparePartRelations == null || !SparePartRelations.Any())
                && (PickQuantityRestrictions == null || !PickQuantityRestrictions.Any())
                && (TimePeriodQuantityRestrictions == null || !TimePeriodQuantityRestrictions.Any())
                && (ShiftQuantityRestrictions == null || !ShiftQuantityRestrictions.Any())
                && (StockSettingsDataTransfers == null || !StockSettingsDataTransfers.Any())
                && (AccessControlSettings == null || !AccessControlSettings.Any())
                && (Documents == null || !Documents.Any())
                && (ItemCategories == null || !ItemCategories.Any())
                && (VendorSettings == null || !VendorSettings.Any())
                && (ManufacturerSettings == null || !ManufacturerSettings.Any())
                && (TranslationEntries == null || !TranslationEntries.Any())
                && (ItemTranslations == null || !ItemTranslations.Any())
                && (ItemNotifications == null || !ItemNotifications.Any())
                && (CodeEntities == null || !CodeEntities.Any())
                && (AssemblyItemRelations == null || !AssemblyItemRelations.Any())
                && (Picks == null || !Picks.Any())
                && (PickCostAllocations == null || !PickCostAllocations.Any())
                && (ReturnedQuantities == null || !ReturnedQuantities.Any())
                && (CustomFields == null || !CustomFields.Any())
                && (CustomFieldListItems == null || !CustomFieldListItems.Any())
                && (ItemCustomFieldValues == null || !ItemCustomFieldValues.Any())
                && (StockCustomFieldValues == null || !StockCustomFieldValues.Any())
                && (SerializedItemInstanceCustomFieldValues == null || !SerializedItemInstanceCustomFieldValues.Any());

            
            /// <summary>
            /// Sums the Count of every collection, with null counted as 0. For example, 3 stocks, 2
            /// items and every other property null or empty gives 5. With the base implementations,
            /// IsEmpty is true exactly when this is 0. Both members are virtual, so a subclass that
            /// overrides one has to override the other to keep that agreement. A new property also
            /// needs a term here.
            /// </summary>
            public virtual int TotalCount =>
                (Stocks?.Count ?? 0)
                + (Devices?.Count ?? 0)
                + (StorageDevices?.Count ?? 0)
                + (StorageModules?.Count ?? 0)
                + (StockLocations?.Count ?? 0)
                + (ItemDeviceAssignments?.Count ?? 0)
                + (ItemLocationAssignments?.Count ?? 0)
                + (Items?.Count ?? 0)
                + (CostAllocationSets?.Count ?? 0)
                + (CostAllocationDefinitions?.Count ?? 0)
                + (CostAllocationLevelTypes?.Count ?? 0)
                + (CostAllocationLevels?.Count ?? 0)
                + (CostAllocationInstances?.Count ?? 0)
                + (CostAllocationStructures?.Count ?? 0)
                + (Customers?.Count ?? 0)
                + (Users?.Count ?? 0)
                + (UserGroups?.Count ?? 0)
                + (UserKeys?.Count ?? 0)
                + (Permissions?.Count ?? 0)
                + (StockAcls?.Count ?? 0)
                + (DeviceAcls?.Count ?? 0)
                + (StorageDeviceAcls?.Count ?? 0)
                + (ItemAcls?.Count ?? 0)
                + (CostAllocationSetAcls?.Count ?? 0)
                + (EntityPermissions?.Count ?? 0)
                + (SfiPrivileges?.Count ?? 0)
                + (ItemActionLists?.Count ?? 0)
                + (ItemActionListAcls?.Count ?? 0)
                + (ItemActions?.Count ?? 0)
                + (SerializedItems?.Count ?? 0)
                + (SerializedItemDocuments?.Count ?? 0)
                + (SerializedItemComments?.Count ?? 0)
                + (SparePartRelations?.Count ?? 0)
                + (PickQuantityRestrictions?.Count ?? 0)
                + (TimePeriodQuantityRestrictions?.Count ?? 0)
                + (ShiftQuantityRestrictions?.Count ?? 0)
                + (StockSettingsDataTransfers?.Count ?? 0)
                + (AccessControlSettings?.Count ?? 0)
                + (Documents?.Count ?? 0)
                + (ItemCategories?.Count ?? 0)
                + (VendorSettings?.Count ?? 0)
                + (ManufacturerSettings?.Count ?? 0)
                + (TranslationEntries?.Count ?? 0)
                + (ItemTranslations?.Count ?? 0)
                + (ItemNotifications?.Count ?? 0)
                + (CodeEntities?.Count ?? 0)
                + (AssemblyItemRelations?.Count ?? 0)
                + (Picks?.Count ?? 0)
                + (PickCostAllocations?.Count ?? 0)
                + (ReturnedQuantities?.Count ?? 0)
                + (CustomFields?.Count ?? 0)
                + (CustomFieldListItems?.Count ?? 0)
                + (ItemCustomFieldValues?.Count ?? 0)
                + (StockCustomFieldValues?.Count ?? 0)
                + (SerializedItemInstanceCustomFieldValues?.Count ?? 0);
        }

        /// <summary>
        /// Adds no members and sets nothing, so every collection starts null. A new instance has
        /// IsEmpty true and TotalCount 0 until callers assign the collections they have.
        /// </summary>
        public sealed class ReadOnlyContextBuilder : ContextBuilder
        {
            public ReadOnlyContextBuilder()
            {
            }
        }

        /// <summary>
        /// Starts every collection as an empty List&lt;T&gt;, so none of its properties is null
        /// unless a caller reassigns it. The runtime objects are List&lt;T&gt;, but the properties
        /// are typed IReadOnlyCollection, so adding records through them requires a cast to
        /// List&lt;T&gt; or ICollection&lt;T&gt;.
        /// </summary>
        public sealed class WriteContextBuilder : ContextBuilder
        {
            /// <summary>
            /// Each line below assigns one property of ContextBuilder. A property added to the base
            /// class without an assignment here stays null in this builder, unlike the others.
            /// </summary>
            public WriteContextBuilder()
            {
                Stocks = new List<Eldatix.TorvaNia.Stock.Stock>();
                Devices = new List<Device>();
                StorageDevices = new List<StorageDevice>();
                StorageModules = new List<StorageModule>();
                StockLocations = new List<StockLocation>();
                ItemDeviceAssignments = new List<ItemDeviceAssignment>();
                ItemLocationAssignments = new List<ItemLocationAssignment>();
                Items = new List<Item>();
                CostAllocationSets = new List<CostAllocationSet>();
                CostAllocationDefinitions = new List<CostAllocationDefinition>();
                CostAllocationLevelTypes = new List<CostAllocationLevelType>();
                CostAllocationLevels = new List<CostAllocationLevel>();
                CostAllocationInstances = new List<CostAllocationInstance>();
                CostAllocationStructures = new List<CostAllocationStructure>();

                // This group mirrors the properties from Customers onward, covering the user and
                // ACL views, the item, serialized-item and settings types, picks and custom
                // fields. Each list is a new, separate instance, so two builders never share a
                // list.
                Customers = new List<CustomerSettingsView>();
                Users = new List<UserView>();
                UserGroups = new List<UserGroupView>();
                UserKeys = new List<UserKey>();
                Permissions = new List<AccessPermissionView>();
                StockAcls = new List<StockAcl>();
                DeviceAcls = new List<DeviceAcl>();
                StorageDeviceAcls = new List<StorageDeviceAcl>();
                ItemAcls = new List<ItemAcl>();
                CostAllocationSetAcls = new List<CostAllocationSetAcl>();
                EntityPermissions = new List<EntityPermission>();
                SfiPrivileges = new List<ShopFloorPrivileges>();
                ItemActionLists = new List<ItemActionList>();
                ItemActionListAcls = new List<ItemActionListAcl>();
                ItemActions = new List<ItemAction>();
                SerializedItems = new List<SerializedItemInstance>();
                SerializedItemDocuments = new List<SerializedItemDocument>();
                SerializedItemComments = new List<SerializedItemInstanceComment>();
                SparePartRelations = new List<SparePartRelation>();
                PickQuantityRestrictions = new List<PickQuantityRestriction>();
                TimePeriodQuantityRestrictions = new List<TimePeriodQuantityRestriction>();
                ShiftQuantityRestrictions = new List<ShiftQuantityRestriction>();
                StockSettingsDataTransfers = new List<Eldatix.TorvaNia.Stock.DailyUse.SettingsView>();
                AccessControlSettings = new List<Eldatix.TorvaNia.AccessControl.DailyUse.SettingsView>();
                Documents = new List<Document>();
                ItemCategories = new List<ItemCategory>();
                VendorSettings = new List<VendorSettings>();
                ManufacturerSettings = new List<ManufacturerSettings>();
                TranslationEntries = new List<TranslationEntry>();
                ItemTranslations = new List<ItemTranslation>();
                ItemNotifications = new List<ItemNotification>();
                CodeEntities = new List<CodeEntity>();
                AssemblyItemRelations = new List<AssemblyItemRelation>();
                Picks = new List<Pick>();
                PickCostAllocations = new List<PickCostAllocation>();
                ReturnedQuantities = new List<ReturnedQuantity>();
                CustomFields = new List<CustomField>();
                CustomFieldListItems = new List<CustomFieldListItem>();
                ItemCustomFieldValues = new List<ItemCustomFieldValue>();
                StockCustomFieldValues = new List<StockCustomFieldValue>();
                // After the last assignment a new instance has IsEmpty true and TotalCount 0, the
                // same as a new ReadOnlyContextBuilder, but with empty lists in place of nulls.
                SerializedItemInstanceCustomFieldValues = new List<SerializedItemInstanceCustomFieldValue>();
            }
        }
    }
}
