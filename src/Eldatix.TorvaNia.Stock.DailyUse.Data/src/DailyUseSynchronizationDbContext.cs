/*
 * Builds the Entity Framework 6 model for the daily-use synchronization database and exposes a
 * small set of entity sets over it. OnModelCreating registers complex types and adds one
 * EntityTypeConfiguration per mapped entity, grouped by context. It also excludes the ImportExport
 * types and a few others so they never become entities. EF runs OnModelCreating once per context
 * type and caches the result, so every instance of this context shares the same model. After the
 * base class adds its part, two DynamicFilters restrict queries by CustomerId, taken from the
 * current thread's principal. Both constructors end in the same setup, so every instance has
 * proxies, lazy loading and automatic change detection switched on.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Threading;
using EntityFramework.DynamicFilters;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.DailyUse.Data;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Events;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    /// <summary>
    /// Selects EFCustomConfiguration as the code-based DbConfiguration for this context; EF6 allows
    /// only one DbConfiguration per application domain, so other contexts in the same process must
    /// agree with it.
    /// </summary>
    [DbConfigurationType(typeof(EFCustomConfiguration))]
    public class DailyUseSynchronizationDbContext : DbContextBase, IDailyUseSynchronizationDbContext
    {
        /// <summary>
        /// Used by the parameterless constructor; EF6 treats a plain name as a connection string
        /// name from the config file when one exists, otherwise as the database name under the
        /// default connection factory.
        /// </summary>
        public const string DailyUseDbName = "TorvaNiaDailyUse";

        /// <summary>
        /// Chains to the string constructor, so the proxy, lazy-loading and change-detection
        /// settings apply to this path too.
        /// </summary>
        public DailyUseSynchronizationDbContext() 
            : this(DailyUseDbName)
        {
            
        }

        /// <summary>
        /// Accepts either a connection string name or a full connection string and hands it
        /// unchanged to DbContextBase.
        /// </summary>
        public DailyUseSynchronizationDbContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
            // Lazy loading works only through proxies: without ProxyCreationEnabled, the next
            // setting would have no effect and virtual navigation properties would stay unloaded
            // until loaded explicitly.
            Configuration.ProxyCreationEnabled = true;
            Configuration.LazyLoadingEnabled = true;
            // Keeps DetectChanges running automatically inside calls such as SaveChanges, Add and
            // Entry, so edits to tracked entities are picked up without calling it by hand.
            Configuration.AutoDetectChangesEnabled = true;
        }

        #region DbSet

        /// <summary>
        /// Only these types have DbSet properties; the many other entities configured in
        /// OnModelCreating are still in the model and reachable through Set&lt;T&gt;() or
        /// navigation properties.
        /// </summary>
        public DbSet<Eldatix.TorvaNia.Stock.Stock> Stocks { get; set; }
        public DbSet<Eldatix.TorvaNia.Stock.Device> Devices { get; set; }
        public DbSet<StorageDevice> StorageDevices { get; set; }
        public DbSet<Eldatix.TorvaNia.Stock.Item> Items { get; set; }
        public DbSet<Eldatix.TorvaNia.Stock.ItemDeviceAssignment> ItemDeviceAssignments { get; set; }
        public DbSet<Eldatix.TorvaNia.Stock.ItemLocationAssignment> ItemLocationAssignments { get; set; }
        public DbSet<Eldatix.TorvaNia.Stock.StockLocation> StockLocations { get; set; }
        public DbSet<Eldatix.TorvaNia.Stock.StorageModule> StorageModules { get; set; }
        public DbSet<Eldatix.TorvaNia.Stock.DeviceInformation> DeviceInformation { get; set; }

        public DbSet<ItemAction> ItemActions { get; set; }
        public DbSet<ItemActionList> ItemActionLists { get; set; }
        public DbSet<Eldatix.TorvaNia.Stock.ItemTranslation> ItemTranslations { get; set; }
        public DbSet<Eldatix.TorvaNia.Domain.Model.TranslationEntry> TranslationEntries { get; set; }

        public DbSet<Eldatix.TorvaNia.Stock.ItemNotification> ItemNotifications { get; set; }

        public DbSet<DailyUseMatchingItemRelation> MatchingItemRelations { get; set; }

        #endregion

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // With this convention in place, default table names would be pluralized, for example
            // Stocks for Stock; removing it gives Stock, and maps that call ToTable, such as
            // DeviceAclMap, set their own names regardless.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            // Complex types have no key; their members are stored as columns of each owning
            // entity's table, by default named OwnerProperty_Member.
            modelBuilder.ComplexType<Eldatix.TorvaNia.Stock.Dimension>();
            modelBuilder.ComplexType<Range>();
            modelBuilder.ComplexType<Eldatix.TorvaNia.Stock.LoanTime>();
            modelBuilder.ComplexType<Eldatix.TorvaNia.Stock.UsageCost>();
            modelBuilder.ComplexType<Eldatix.TorvaNia.Stock.VendorItem>();
            modelBuilder.ComplexType<QuantityUnits>();
            modelBuilder.ComplexType<TimePeriod>();
            modelBuilder.ComplexType<Eldatix.TorvaNia.Stock.TimeSpecification>();
            modelBuilder.ComplexType<Eldatix.TorvaNia.Stock.ManufacturerItem>();
            modelBuilder.ComplexType<Eldatix.TorvaNia.Stock.ItemNotificationSetting>();

            #region StockContext

            // Each configuration fixes keys, relationships and the table for one entity type. The
            // interleaved Ignore calls keep the ImportExport types out of the model even when a
            // mapped type refers to them, so they get no table and cannot be queried through this
            // context.
            modelBuilder.Configurations.Add(new StockMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportStock>();

            modelBuilder.Configurations.Add(new DeviceMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportDevice>();

            modelBuilder.Configurations.Add(new DeviceInformationMap());

            modelBuilder.Configurations.Add(new DeviceSettingsMap());

            modelBuilder.Configurations.Add(new StorageDeviceMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportStorageDevice>();

            modelBuilder.Configurations.Add(new StorageModuleMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportStorageModule>();

            modelBuilder.Configurations.Add(new StockLocationMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportStockLocation>();

            modelBuilder.Configurations.Add(new ItemMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportItem>();

            modelBuilder.Configurations.Add(new ItemImageMap());

            modelBuilder.Configurations.Add(new DocumentMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportDocument>();

            modelBuilder.Configurations.Add(new ServiceCalibrationMap());

            modelBuilder.Configurations.Add(new ItemLocationAssignmentMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportItemLocationAssignment>();

            modelBuilder.Configurations.Add(new ItemDeviceAssignmentMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportItemDeviceAssignment>();

            modelBuilder.Configurations.Add(new DailyUseMatchingItemRelationMap());

            modelBuilder.Configurations.Add(new SparePartRelationMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportSparePartRelation>();

            modelBuilder.Configurations.Add(new SerializedItemInstanceMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportSerializedItemInstance>();

            modelBuilder.Configurations.Add(new SerializedItemInstanceCommentMap());

            modelBuilder.Configurations.Add(new SerializedItemDocumentMap());

            modelBuilder.Configurations.Add(new CodeEntityMap());

            #endregion

            #region DailyUseContext

            modelBuilder.Configurations.Add(new DailyUseItemDeviceAssignmentMap());
            modelBuilder.Configurations.Add(new DailyUseItemLocationAssignmentMap());
            modelBuilder.Configurations.Add(new DailyUseSerializedItemInstanceMap());
            modelBuilder.Configurations.Add(new DailyUseSerializedItemInstanceCommentMap());
            modelBuilder.Configurations.Add(new DailyUseStockLocationMap());
            modelBuilder.Configurations.Add(new DailyUseCodeEntityMap());
            modelBuilder.Configurations.Add(new DailyUseItemActionListMap());
            modelBuilder.Configurations.Add(new DailyUseItemActionMap());
            modelBuilder.Configurations.Add(new DailyUseStorageModuleMap());

            #endregion

            #region Quantity Context

            modelBuilder.Configurations.Add(new QuantityMap());
            modelBuilder.Configurations.Add(new ItemActionQuantityMap());
            modelBuilder.Configurations.Add(new PickMap());
            modelBuilder.Configurations.Add(new PickCostAllocationMap());
            modelBuilder.Configurations.Add(new ReturnMap());
            // Restock and Scrap are left out of the model while Pick and Return are mapped, so
            // neither can be queried or saved through this context.
            modelBuilder.Ignore<Restock>();
            modelBuilder.Ignore<Scrap>();
            modelBuilder.Configurations.Add(new ReturnCostAllocationMap());
            modelBuilder.Configurations.Add(new ReturnedQuantityMap());

            #endregion

            #region Inventory Context

            // Access-entry tables for stocks, devices, storage devices, items, item action lists
            // and cost allocation sets are configured alongside the inventory maps; DeviceAclMap
            // below shows the pattern they follow.
            modelBuilder.Configurations.Add(new InventoryMap());
            modelBuilder.Configurations.Add(new InventoryItemAssignmentMap());
            modelBuilder.Configurations.Add(new StockAclMap());
            modelBuilder.Configurations.Add(new DeviceAclMap());
            modelBuilder.Configurations.Add(new StorageDeviceAclMap());
            modelBuilder.Configurations.Add(new ItemAclMap());
            modelBuilder.Configurations.Add(new ItemActionListAclMap());
            modelBuilder.Configurations.Add(new StockDailyUseEntityPermissionMap());

            modelBuilder.Configurations.Add(new ItemActionMap());
            modelBuilder.Configurations.Add(new ItemActionListMap());
            modelBuilder.Configurations.Add(new ShopFloorPrivilegesMap());

            #region CostAllocation

            modelBuilder.Configurations.Add(new CostAllocationLevelMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationLevel>();

            modelBuilder.Configurations.Add(new CostAllocationLevelTypeMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationLevelType>();

            modelBuilder.Configurations.Add(new CostAllocationDefinitionMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationDefinition>();

            modelBuilder.Configurations.Add(new CostAllocationInstanceMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationHierarchy>();

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationItemRestriction>();

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationUserRestriction>();

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationGroupRestriction>();

            modelBuilder.Configurations.Add(new CostAllocationStructureMap());
            modelBuilder.Configurations.Add(new CostAllocationSetMap());
            modelBuilder.Configurations.Add(new CostAllocationSetAclMap());

            modelBuilder.Configurations.Add(new EntityThumbnailMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationLevelThumbnail>();

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationDefinitionThumbnail>();

            #endregion

            #region RestockRestrictions

            modelBuilder.Configurations.Add(new ShiftQuantityRestrictionMap());
            modelBuilder.Configurations.Add(new TimePeriodQuantityRestrictionMap());
            modelBuilder.Configurations.Add(new PickQuantityRestrictionMap());

            #endregion

            #region Translation Context

            modelBuilder.Configurations.Add(new TranslationEntryMap());
            modelBuilder.Configurations.Add(new ItemTranslationMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportTranslation>();

            modelBuilder.Configurations.Add(new ItemCategoryMap());

            #endregion

            #region Settings Context
            modelBuilder.Configurations.Add(new SettingsViewMap());
            #endregion

            // DbEventMap puts DbEvent into the model, and the second filter at the end of this
            // method targets that type.
            modelBuilder.Configurations.Add(new DbEventMap());

            modelBuilder.Configurations.Add(new VendorSettingsMap());
            modelBuilder.Configurations.Add(new ManufacturerSettingsMap());

            modelBuilder.Configurations.Add(new ItemNotificationMap());

            modelBuilder.Configurations.Add(new AssemblyItemRelationMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportItemNotification>();

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportAssemblyItemRelation>();

            modelBuilder.Configurations.Add(new PickListMap());
            modelBuilder.Configurations.Add(new PickListItemRelationMap());
            modelBuilder.Configurations.Add(new PickListUserGroupRelationMap());
            modelBuilder.Configurations.Add(new PickListUserRelationMap());
            modelBuilder.Configurations.Add(new PickListCARelationMap());

            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportPickList>();
            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportPickListCARelation>();
            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportPickListItemRelation>();
            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportPickListUserRelation>();
            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportPickListUserGroupRelation>();
            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.Administration.ImportExport.ImportExportCostAllocationSet>();
            // PickListAcl is excluded even though the pick list and its relation types are mapped,
            // so pick-list access entries are not part of this context.
            modelBuilder.Ignore<Eldatix.TorvaNia.Stock.PickListAcl>();

            #region CustomField

            modelBuilder.Configurations.Add(new CustomFieldMap());
            modelBuilder.Configurations.Add(new CustomFieldListItemMap());
            modelBuilder.Configurations.Add(new ItemCustomFieldValueMap());
            modelBuilder.Configurations.Add(new StockCustomFieldValueMap());
            modelBuilder.Configurations.Add(new SerializedItemInstanceCustomFieldValueMap());

            #endregion

            #endregion

            // Runs after all local configurations and before the filters, so whatever
            // DbContextBase registers lands in the same model before filtering is added.
            base.OnModelCreating(modelBuilder);

            // Applies to every entity implementing IEntity by adding a CustomerId equality
            // condition to each query. The value comes from the delegate, which is invoked when a
            // query runs rather than once here, because the model and this lambda are built once
            // and then shared. A thread whose principal carries customer 7 therefore sees only
            // rows with CustomerId 7.
            modelBuilder.Filter<IEntity, int?>("CustomerId", d => d.CustomerId,
                () => Thread.CurrentPrincipal.GetCustomerId());

            // DbEvent gets its own filter under a separate name, using the same principal value;
            // the distinct name lets DynamicFilters enable, disable or reparameterize it
            // independently of the IEntity filter.
            modelBuilder.Filter("DbEvent_CustomerId", (DbEvent d) => d.CustomerId,
                  () => Thread.CurrentPrincipal.GetCustomerId());
        }
    }
}
