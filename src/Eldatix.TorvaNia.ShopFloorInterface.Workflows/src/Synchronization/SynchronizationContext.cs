/*
 * Holds the state shared by the steps of a synchronization workflow: an ID and data length for the
 * run, flags and the current device used to pass results between steps, a queue of validation
 * results, and one list per kind of synchronized entity. Every list is created with the context
 * and, except ItemCategories, has no setter, so users add to and read the same instances instead
 * of replacing them. Nothing here validates the entities or links one list to another; it only
 * holds what its users put in.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Workflows;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
    /// <summary>
    ///     Keep track of synchronized entities and works directly with data storages.
    /// </summary>
    internal class SynchronizationContext : AsyncWorkflowContext
    {
        #region Delta Tracking Data

        /// <summary>
        ///     ID of the executed synchronization.
        /// </summary>
        internal string SynchronizationId { get; set; }
        #endregion

        /// <summary>
        /// A long, so it can hold values beyond the Int32 range; it stays 0 until set.
        /// </summary>
        internal long SynchronizationDataLength { get; set; }

        #region Workflow channeling properties

        /// <summary>
        /// Completed and DeviceStructureChanged start false, and CurrentDevice stays null until
        /// assigned, so readers must allow for null before the first assignment.
        /// </summary>
        public bool Completed { get; set; }
        public Device CurrentDevice { get; set; }
        public bool DeviceStructureChanged { get; set; }

        /// <summary>
        /// Getter only, so the queue instance never changes; ConcurrentQueue lets several threads
        /// enqueue results at once without extra locking, and enumerating it gives a snapshot taken
        /// when enumeration starts.
        /// </summary>
        public ConcurrentQueue<EntityValidationResult> EntityValidationResults { get; } =
            new ConcurrentQueue<EntityValidationResult>();

        #endregion

        #region Common Synchronization Data

        /// <summary>
        ///     Stock catalog entities from the server.
        /// </summary>
        public List<Device> Devices { get; } = new List<Device>();

        /// <summary>
        /// The type is written as Stock.Stock because, inside this namespace, Stock alone names the
        /// Eldatix.TorvaNia.Stock namespace. These lists are created with the context and have
        /// no setter, so they are never null and steps fill them in place. An empty list means
        /// nothing of that kind is held.
        /// </summary>
        public List<Stock.Stock> Stocks { get; } = new List<Stock.Stock>();
        /// <summary>
        /// These lists, like Stocks, start empty and have only a getter. List&lt;T&gt; has no
        /// built-in locking, unlike the queue above, so steps that fill them in parallel need their
        /// own coordination.
        /// </summary>
        public List<StorageDevice> StorageDevices { get; } = new List<StorageDevice>();
        public List<StorageModule> StorageModules { get; } = new List<StorageModule>();
        public List<ItemDeviceAssignment> ItemDeviceAssignments { get; } = new List<ItemDeviceAssignment>();
        public List<ItemLocationAssignment> ItemLocationAssignments { get; } = new List<ItemLocationAssignment>();
        public List<StockLocation> StockLocations { get; } = new List<StockLocation>();
        public List<Item> Items { get; } = new List<Item>();
        /// <summary>
        /// The only list with a setter, so it can be swapped for another list or null; code holding
        /// the earlier reference keeps seeing the old list.
        /// </summary>
        public List<ItemCategory> ItemCategories { get; set; } = new List<ItemCategory>();
        public List<Document> Documents { get; } = new List<Document>();
        public List<SerializedItemInstance> SerializedItemInstances { get; } = new List<SerializedItemInstance>();
        public List<SerializedItemDocument> SerializedItemDocuments { get; } = new List<SerializedItemDocument>();

        public List<SerializedItemInstanceComment> SerializedItemInstanceComments { get; } =
            new List<SerializedItemInstanceComment>();

        public List<AssemblyItemRelation> AssemblyItemRelations { get; } = new List<AssemblyItemRelation>();
        public List<SparePartRelation> SparePartRelations { get; } = new List<SparePartRelation>();
        public List<ItemAction> ItemActions { get; } = new List<ItemAction>();
        public List<ItemActionList> ItemActionLists { get; } = new List<ItemActionList>();

        /// <summary>
        ///     List of customers from the server.
        /// </summary>
        public List<AccessControl.CustomerSettingsView> Customers { get; } = new List<AccessControl.CustomerSettingsView>();

        /// <summary>
        ///     List of users from the server.
        /// </summary>
        public List<AccessControl.UserView> Users { get; } = new List<AccessControl.UserView>();

        /// <summary>
        ///     List of user groups from the server.
        /// </summary>
        public List<AccessControl.UserGroupView> UserGroups { get; } = new List<AccessControl.UserGroupView>();

        /// <summary>
        ///     List of permissions from the server.
        /// </summary>
        public List<AccessControl.AccessPermissionView> Permissions { get; } = new List<AccessControl.AccessPermissionView>();

        /// <summary>
        /// Like the user, group and permission lists above, this uses the AccessControl qualifier
        /// to name its element type.
        /// </summary>
        public List<AccessControl.UserKey> UserKeys { get; } = new List<AccessControl.UserKey>();

        /// <summary>
        /// CostAllocation Settings
        /// </summary>
        public List<CostAllocationSet> CostAllocationSets { get; } = new List<CostAllocationSet>();

        /// <summary>
        /// Each cost allocation list is independent: adding to one neither adds to nor checks any
        /// other, so any consistency between levels, definitions, instances and structures depends
        /// on the code that fills them.
        /// </summary>
        public List<CostAllocationLevelType> CostAllocationLevelTypes { get; } = new List<CostAllocationLevelType>();
        public List<CostAllocationLevel> CostAllocationLevels { get; } = new List<CostAllocationLevel>();
        public List<CostAllocationDefinition> CostAllocationDefinitions { get; } = new List<CostAllocationDefinition>();
        public List<CostAllocationInstance> CostAllocationInstances { get; } = new List<CostAllocationInstance>();
        public List<CostAllocationStructure> CostAllocationStructures { get; } = new List<CostAllocationStructure>();

        public List<CostAllocationSetAcl> CostAllocationSetAcls { get; } = new List<CostAllocationSetAcl>();

        /// <summary>
        /// The three restriction lists hold different types and are filled separately; an empty
        /// list means no restriction of that kind is held.
        /// </summary>
        public List<PickQuantityRestriction> PickQuantityRestrictions { get; } = new List<PickQuantityRestriction>();

        public List<TimePeriodQuantityRestriction> TimePeriodQuantityRestrictions { get; } =
            new List<TimePeriodQuantityRestriction>();

        public List<ShiftQuantityRestriction> ShiftQuantityRestrictions { get; } =
            new List<ShiftQuantityRestriction>();

        public List<StockAcl> StockAcls { get; } = new List<StockAcl>();
        public List<DeviceAcl> DeviceAcls { get; } = new List<DeviceAcl>();
        public List<StorageDeviceAcl> StorageDeviceAcls { get; } = new List<StorageDeviceAcl>();
        public List<ItemAcl> ItemAcls { get; } = new List<ItemAcl>();
        public List<ItemActionListAcl> ItemActionListAcls { get; } = new List<ItemActionListAcl>();
        public List<EntityPermission> EntityPermissions { get; } = new List<EntityPermission>();
        /// <summary>
        /// The property name is used as it stands; its element type is ShopFloorPrivileges.
        /// </summary>
        public List<ShopFloorPrivileges> ShopFlorPrivileges { get; } = new List<ShopFloorPrivileges>();
        /// <summary>
        /// StockSettings holds the SettingsView type reached through the usings, while
        /// AccessControlSettings names the one under AccessControl.DailyUse, so the two lists hold
        /// different types despite the shared short name.
        /// </summary>
        public List<SettingsView> StockSettings { get; } = new List<SettingsView>();
        public List<AccessControl.DailyUse.SettingsView> AccessControlSettings { get; } = new List<AccessControl.DailyUse.SettingsView>();
        public List<VendorSettings> VendorSettings { get; } = new List<VendorSettings>();
        public List<ManufacturerSettings> ManufacturerSettings { get; } = new List<ManufacturerSettings>();
        public List<TranslationEntry> TranslationEntrySettings { get; } = new List<TranslationEntry>();
        public List<ItemTranslation> ItemTranslationSettings { get; } = new List<ItemTranslation>();
        public List<ItemNotification> ItemNotifications { get; } = new List<ItemNotification>();
        public List<CodeEntity> CodeEntities { get; } = new List<CodeEntity>();
        /// <summary>
        /// Lists keep insertion order and never drop duplicates, so the same pick added twice is
        /// held twice.
        /// </summary>
        public List<Pick> Picks { get; } = new List<Pick>();
        public List<PickCostAllocation> PickCostAllocations { get; } = new List<PickCostAllocation>();
        public List<ReturnedQuantity> ReturnedQuantities { get; } = new List<ReturnedQuantity>();
        /// <summary>
        /// Custom field definitions, list items and values for items, stocks and serialized
        /// instances each sit in their own list; no link between a value and its field is kept
        /// here.
        /// </summary>
        public List<CustomField> CustomFields { get; } = new List<CustomField>();
        public List<CustomFieldListItem> CustomFieldListItems { get; } = new List<CustomFieldListItem>();
        public List<ItemCustomFieldValue> ItemCustomFieldValues { get; } = new List<ItemCustomFieldValue>();
        public List<StockCustomFieldValue> StockCustomFieldValues { get; } = new List<StockCustomFieldValue>();
        public List<SerializedItemInstanceCustomFieldValue> SerializedItemInstanceCustomFieldValues { get; } = new List<SerializedItemInstanceCustomFieldValue>();

        #endregion
    }
}
