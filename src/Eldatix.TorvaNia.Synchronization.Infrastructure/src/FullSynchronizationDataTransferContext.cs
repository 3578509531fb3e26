/*
 * Builds the full synchronization data-transfer context by adding pick-list entities to the shared
 * base context. The constructor passes the general storages straight to the base constructor. It
 * then registers a configuration for each of the five pick-list storages, but only for those that
 * are not null. The nested builders hold the pick-list collections next to the base collections,
 * and IsEmpty and TotalCount count them together with the base results. The write builder starts
 * every collection it sets as a fresh empty list, while the read-only builder adds no members and
 * leaves the pick-list properties null until they are assigned.
 */
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Synchronization.Infrastructure.Stock;
using System.Collections.Generic;
using System.Linq;
using StockModel = Eldatix.TorvaNia.Stock;
using AccessControlModel = Eldatix.TorvaNia.AccessControl;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    /// <summary>
    /// Context that registers the five pick-list entity configurations on top of everything the
    /// base context registers, so a full synchronization also carries pick lists and their
    /// relations to items, cost allocations, users and user groups.
    /// </summary>
    public class FullSynchronizationDataTransferContext : SynchronizationDataTransferContext
    {
        /// <summary>
        /// All parameters except the last five go to the base constructor in exactly this order.
        /// Reordering, adding or dropping one here without matching the base signature would hand a
        /// storage to the wrong slot. The last five are handled only in this body.
        /// </summary>
        public FullSynchronizationDataTransferContext(
            IDataTransferStorage<StockModel.Stock> stockStorage,
            IDataTransferStorage<Device> deviceStorage,
            IDataTransferStorage<StorageDevice> storagDeviceStorage,
            IDataTransferStorage<StorageModule> storageModuleStorage,
            IDataTransferStorage<StockLocation> stockLocationStorage,
            IDataTransferStorage<ItemDeviceAssignment> itemDeviceAssignmentStorage,
            IDataTransferStorage<ItemLocationAssignment> itemLocationAssignmentStorage,
            IDataTransferStorage<StockModel.Item> itemStorage,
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
            IDataTransferStorage<StockModel.DailyUse.ItemAction> itemActions,
            IDataTransferStorage<SerializedItemInstance> serilizedItems,
            IDataTransferStorage<SerializedItemDocument> serilizedItemDocuments,
            IDataTransferStorage<SerializedItemInstanceComment> serializedItemComments,
            IDataTransferStorage<SparePartRelation> sparePartRelations,
            IDataTransferStorage<PickQuantityRestriction> pickQuantityRestrictionStorage,
            IDataTransferStorage<TimePeriodQuantityRestriction> timePeriodQuantityRestrictionStorage,
            IDataTransferStorage<ShiftQuantityRestriction> shiftQuantityRestrictionStorage,
            IDataTransferStorage<StockModel.DailyUse.SettingsView> stockSettingsDataTransferStorage,
            IDataTransferStorage<AccessControlModel.DailyUse.SettingsView> accessControlSettingsDataTransferStorage,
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
            IDataTransferStorage<SerializedItemInstanceCustomFieldValue> serializedItemInstanceCustomFieldValueStorage,
            IDataTransferStorage<PickList> pickListStorage,
            IDataTransferStorage<PickListItemRelation> pickListItemRelationStorage,
            IDataTransferStorage<PickListCARelation> pickListCARelationStorage,
            IDataTransferStorage<PickListUserRelation> pickListUserRelationStorage,
            IDataTransferStorage<PickListUserGroupRelation> pickListUserGroupRelationStorage
        ) : base(stockStorage, deviceStorage, storagDeviceStorage, storageModuleStorage, stockLocationStorage,
                 itemDeviceAssignmentStorage, itemLocationAssignmentStorage, itemStorage, costAllocationSetStorage,
                 costAllocationDefinitionStorage, costAllocationLevelTypeStorage, costAllocationLevelStorage,
                 costAllocationInstanceStorage, costAllocationStructureStorage, customerStorage, usersStorage,
                 userGroupsStorage, userKeysStorage, permissionStorage, stockAclStorage, deviceAclStorage,
                 storageDeviceAclStorage, itemAclStorage, costAllocationSetAclStorage, entityPermissions,
                 sfiPrivileges, itemActionLists, itemActionListAclStorage, itemActions, serilizedItems,
                 serilizedItemDocuments, serializedItemComments, sparePartRelations, pickQuantityRestrictionStorage,
                 timePeriodQuantityRestrictionStorage, shiftQuantityRestrictionStorage,
                 stockSettingsDataTransferStorage, accessControlSettingsDataTransferStorage, documentsStorage,
                 itemCategoryStorage, vendorsSettingsStorage, manufacturerSettingsStore, translationEntryStorage,
                 itemTranslationStorage, itemNotificationStorage, codeEntityStorage, assemblyItemRelationStorage,
                 pickStorage, pickCostAllocationStorage, returnedQuantityStorage, customFieldStorage,
                 customFieldListItemStorage, itemCustomFieldValueStorage, stockCustomFieldValueStorage,
                 serializedItemInstanceCustomFieldValueStorage)
        {
            // A caller may pass null for any pick-list storage to leave that entity out of the
            // context. No configuration is then registered for it, and the other pick-list
            // entities are unaffected.
            if (pickListStorage != null)
                RegisterEntity(new PickListEntityConfiguration(pickListStorage));

            // Each relation storage is checked on its own, so item relations can be registered
            // even when pickListStorage was null. Registrations happen in the order written, pick
            // lists first and then their item, cost-allocation, user and user-group relations.
            if ( pickListItemRelationStorage != null )
                RegisterEntity ( new PickListItemRelationConfiguration ( pickListItemRelationStorage ));
            // Same null-skip rule as above, applied to the pick-list to cost-allocation relations.
            if ( pickListCARelationStorage != null )
                RegisterEntity ( new PickListCARelationConfiguration ( pickListCARelationStorage ));
            // Same null-skip rule, applied to the pick-list to user relations.
            if ( pickListUserRelationStorage != null )
                RegisterEntity ( new PickListUserRelationConfiguration ( pickListUserRelationStorage ));
            // Same null-skip rule, applied to the pick-list to user-group relations.
            if ( pickListUserGroupRelationStorage != null )
                RegisterEntity ( new PickListUserGroupRelationConfiguration ( pickListUserGroupRelationStorage ));

        }

        /// <summary>
        /// Abstract builder that adds one settable collection for each pick-list entity to the base
        /// builder's collections. It extends the base emptiness and count checks so these
        /// collections are included.
        /// </summary>
        public abstract class ContextBuilder : SynchronizationDataTransferContext.ContextBuilder
        {
            /// <summary>
            /// These properties may stay null. IsEmpty and TotalCount both treat null the same as
            /// an empty collection, so a builder that never sets them counts as having no pick-list
            /// data.
            /// </summary>
            public IReadOnlyCollection<PickList> PickLists { get; set; }
            public IReadOnlyCollection<PickListItemRelation> ItemRelations { get; set; }
            public IReadOnlyCollection<PickListCARelation> CARelations { get; set; }
            public IReadOnlyCollection<PickListUserRelation> UserRelations { get; set; }
            public IReadOnlyCollection<PickListUserGroupRelation> UserGroupRelations { get; set; }

            /// <summary>
            /// True only when the base reports empty and each of the five pick-list collections is
            /// null or has no elements. Example: base empty, PickLists holding one list and the
            /// rest null gives false. Because of short-circuiting, the pick-list checks run only
            /// when the base is already empty.
            /// </summary>
            public override bool IsEmpty => base.IsEmpty
                && (PickLists == null || !PickLists.Any())
                && (ItemRelations == null || !ItemRelations.Any())
                && (CARelations == null || !CARelations.Any())
                && (UserRelations == null || !UserRelations.Any())
                && (UserGroupRelations == null || !UserGroupRelations.Any());

            /// <summary>
            /// Base count plus the element count of each pick-list collection, where a null
            /// collection adds 0. Example: base total 10, PickLists with 2, ItemRelations with 3
            /// and the other three null gives 10 + 2 + 3 = 15.
            /// </summary>
            public override int TotalCount => base.TotalCount
                + (PickLists != null? PickLists.Count: 0)
                + (ItemRelations != null ? ItemRelations.Count : 0)
                + (CARelations != null ? CARelations.Count : 0)
                + (UserRelations != null ? UserRelations.Count : 0)
                + (UserGroupRelations != null ? UserGroupRelations.Count : 0);
        }

        /// <summary>
        /// Adds no members. Its pick-list properties start null, so until a caller assigns them
        /// they add nothing to IsEmpty or TotalCount.
        /// </summary>
        public sealed class ReadOnlyContextBuilder : ContextBuilder
        {
        }

        /// <summary>
        /// Builder whose constructor fills each collection it sets with a new empty List, so
        /// callers can fill them instead of checking for null first.
        /// </summary>
        public sealed class WriteContextBuilder : ContextBuilder
        {
            /// <summary>
            /// Each property is typed as IReadOnlyCollection, so code that wants to add items must
            /// work with the concrete List instance stored here. With these lists still empty, the
            /// pick-list part of TotalCount is 0.
            /// </summary>
            public WriteContextBuilder()
            {
                // Base builder collections are set first, in the same order as the context
                // constructor's parameters.
                this.Stocks = new List<StockModel.Stock>();
                this.Devices = new List<Device>();
                this.StorageDevices = new List<StorageDevice>();
                this.StorageModules = new List<StorageModule>();
                this.StockLocations = new List<StockLocation>();
                this.ItemDeviceAssignments = new List<ItemDeviceAssignment>();
                this.ItemLocationAssignments = new List<ItemLocationAssignment>();
                this.Items = new List<StockModel.Item>();
                this.CostAllocationSets = new List<CostAllocationSet>();
                this.CostAllocationDefinitions = new List<CostAllocationDefinition>();
                this.CostAllocationLevelTypes = new List<CostAllocationLevelType>();
                this.CostAllocationLevels = new List<CostAllocationLevel>();
                this.CostAllocationInstances = new List<CostAllocationInstance>();
                this.CostAllocationStructures = new List<CostAllocationStructure>();
                this.Customers = new List<CustomerSettingsView>();
                this.Users = new List<UserView>();
                this.UserGroups = new List<UserGroupView>();
                this.UserKeys = new List<UserKey>();
                this.Permissions = new List<AccessPermissionView>();
                this.StockAcls = new List<StockAcl>();
                this.DeviceAcls = new List<DeviceAcl>();
                this.StorageDeviceAcls = new List<StorageDeviceAcl>();
                this.ItemAcls = new List<ItemAcl>();
                this.CostAllocationSetAcls = new List<CostAllocationSetAcl>();
                this.EntityPermissions = new List<EntityPermission>();
                this.SfiPrivileges = new List<ShopFloorPrivileges>();
                this.ItemActionLists = new List<ItemActionList>();
                this.ItemActionListAcls = new List<ItemActionListAcl>();
                this.ItemActions = new List<StockModel.DailyUse.ItemAction>();
                this.SerializedItems = new List<SerializedItemInstance>();
                this.SerializedItemDocuments = new List<SerializedItemDocument>();
                this.SerializedItemComments = new List<SerializedItemInstanceComment>();
                SparePartRelations = new List<SparePartRelation>();
                this.PickQuantityRestrictions = new List<PickQuantityRestriction>();
                this.TimePeriodQuantityRestrictions = new List<TimePeriodQuantityRestriction>();
                this.ShiftQuantityRestrictions = new List<ShiftQuantityRestriction>();
                this.StockSettingsDataTransfers = new List<StockModel.DailyUse.SettingsView>();
                this.AccessControlSettings = new List<AccessControlModel.DailyUse.SettingsView>();
                this.Documents = new List<Document>();
                this.ItemCategories = new List<ItemCategory>();
                this.VendorSettings = new List<VendorSettings>();
                this.ManufacturerSettings = new List<ManufacturerSettings>();
                this.TranslationEntries = new List<TranslationEntry>();
                this.ItemTranslations = new List<ItemTranslation>();
                this.ItemNotifications = new List<ItemNotification>();
                this.CodeEntities = new List<CodeEntity>();
                this.AssemblyItemRelations = new List<AssemblyItemRelation>();
                this.Picks = new List<Pick>();
                this.PickCostAllocations = new List<PickCostAllocation>();
                this.ReturnedQuantities = new List<ReturnedQuantity>();
                this.CustomFields = new List<CustomField>();
                this.CustomFieldListItems = new List<CustomFieldListItem>();
                this.ItemCustomFieldValues = new List<ItemCustomFieldValue>();
                this.StockCustomFieldValues = new List<StockCustomFieldValue>();
                this.SerializedItemInstanceCustomFieldValues = new List<SerializedItemInstanceCustomFieldValue>();
                // The five pick-list collections declared in ContextBuilder are set last. Because
                // they start empty rather than null, IsEmpty's null-or-empty test on them still
                // holds for a freshly built instance.
                PickLists = new List<PickList>();
                ItemRelations = new List<PickListItemRelation>();
                CARelations = new List<PickListCARelation>();
                UserRelations = new List<PickListUserRelation>();
                UserGroupRelations = new List<PickListUserGroupRelation>();
            }
        }
    }
}
