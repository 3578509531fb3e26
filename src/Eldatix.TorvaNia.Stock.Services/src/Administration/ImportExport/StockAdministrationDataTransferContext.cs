/*
 * Builds the "Stock" data-transfer context by registering one import/export configuration per
 * stock entity. The same Autofac container is handed to each configuration unchanged, and nothing
 * is resolved from it here. The entries come in three groups: core stock data (stock, devices,
 * storage, locations, items, translations, documents, assignments, pick lists, relations and
 * serialized instances), then cost allocation and item notification, then thumbnail
 * configurations.
 */
using Autofac;
using Eldatix.TorvaNia.ImportExport.Contracts;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class StockAdministrationDataTransferContext : DataTransferContextBase
    {
        /// <summary>
        /// "Stock" is passed to the base constructor, which takes the context name.
        /// </summary>
        public StockAdministrationDataTransferContext(IContainer container)
            : base("Stock")
        {
            RegisterEntity(new ImportExportStockConfiguration(container));
            RegisterEntity(new ImportExportDeviceConfiguration(container));
            RegisterEntity(new ImportExportStorageDeviceConfiguration(container));
            RegisterEntity(new ImportExportStorageModuleConfiguration(container));
            RegisterEntity(new ImportExportStockLocationConfiguration(container));
            RegisterEntity(new ImportExportItemOwnCategoryConfiguration(container));
            RegisterEntity(new ImportExportItemConfiguration(container));
            RegisterEntity(new ImportExportTranslationConfiguration(container));
            // Both translation configurations are registered, so the context holds two separate
            // entries for translation data.
            RegisterEntity(new ImportExportTranslationConfigurationOld(container));
            RegisterEntity(new ImportExportInternalDocumentConfiguration(container));
            RegisterEntity(new ImportExportExternalDocumentConfiguration(container));
            RegisterEntity(new ImportExportItemDeviceAssignmentConfiguration(container));
            RegisterEntity(new ImportExportItemLocationAssignmentConfiguration(container));
            RegisterEntity(new ImportExportItemLocationQuantityConfiguration(container));
            RegisterEntity(new ImportExportPickListConfiguration(container));
            RegisterEntity(new ImportExportPickListCARelationConfiguration(container));
            RegisterEntity(new ImportExportPickListItemRelationConfiguration(container));
            RegisterEntity(new ImportExportPickListUserRelationConfiguration(container));
            RegisterEntity(new ImportExportPickListUserGroupRelationConfiguration(container));
            RegisterEntity(new ImportExportSparePartRelationEntityConfiguration(container));
            RegisterEntity(new ImportExportAssemblyItemRelationEntityConfiguration(container));
            RegisterEntity(new ImportExportSerializedItemInstanceConfiguration(container));

            // Cost allocation entries are registered in the same order as their names suggest
            // nesting: sets, level types, levels, definitions, hierarchy, then item, user and
            // group restrictions.
            RegisterEntity(new ImportExportCostAllocationSetConfiguration(container));
            RegisterEntity(new ImportExportCostAllocationLevelTypeConfiguration(container));
            RegisterEntity(new ImportExportCostAllocationLevelConfiguration(container));
            RegisterEntity(new ImportExportCostAllocationDefinitionConfiguration(container));
            RegisterEntity(new ImportExportCostAllocationHierarchyConfiguration(container));
            RegisterEntity(new ImportExportCostAllocationItemRestrictionConfiguration(container));
            RegisterEntity(new ImportExportCostAllocationUserRestrictionConfiguration(container));
            RegisterEntity(new ImportExportCostAllocationGroupRestrictionConfiguration(container));
            RegisterEntity(new ImportExportItemNotificationConfiguration(container));

            // Thumbnail configurations for cost allocation levels and definitions are registered
            // after all other entries.
            RegisterEntity(new ImportExportCostAllocationLevelThumbnailConfiguration(container));
            RegisterEntity(new ImportExportCostAllocationDefinitionThumbnailConfiguration(container));
        }
    }
}
