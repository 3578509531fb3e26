namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class InitialCreate : DbMigration, IMigrationMetadata
    {
        public override void Down()
        {
            this.DropForeignKey("Stock.CostAllocationUnit", "InternalParentId", "Stock.CostAllocationUnit");
            this.DropForeignKey("Stock.CostAllocationUnit", "InternalDefintionId", "Stock.CostAllocationDefinition");
            this.DropForeignKey("Stock.CostAllocationUnitAcl", "UnitInternalId", "Stock.CostAllocationUnit");
            this.DropForeignKey("Stock.CostAllocationDefinition", "InternalLevelId", "Stock.CostAllocationLevel");
            this.DropForeignKey("Stock.CostAllocationDefinitionAcl", "DefinitionInternalId", "Stock.CostAllocationDefinition");
            this.DropForeignKey("Stock.CostAllocationLevelAcl", "LevelInternalId", "Stock.CostAllocationLevel");
            this.DropForeignKey("Stock.InventoryItemAssignment", "InternalInventoryId", "Stock.Inventory");
            this.DropForeignKey("Stock.Inventory", "InternalDeviceId", "Stock.Device");
            this.DropForeignKey("Stock.ReturnCostAllocation", "ReturnInternalId", "Stock.Return");
            this.DropForeignKey("Stock.PickCostAllocation", "PickInternalId", "Stock.Pick");
            this.DropForeignKey("Stock.ItemLocationQuantity", "ItemLocationAssignmentInternalId", "Stock.ItemLocationAssignment");
            this.DropForeignKey("Stock.ItemAction", "ItemActionListInternalId", "Stock.ItemActionList");
            this.DropForeignKey("Stock.ItemActionListAcl", "InternalItemActionListId", "Stock.ItemActionList");
            this.DropForeignKey("Stock.StorageDevice", "DeviceInternalId", "Stock.Device");
            this.DropForeignKey("Stock.Device", "StockInternalId", "Stock.Stock");
            this.DropForeignKey("Stock.Stock", "CentralStockInternalId", "Stock.Stock");
            this.DropForeignKey("Stock.StockAcl", "InternalStockId", "Stock.Stock");
            this.DropForeignKey("Stock.DeviceSettings", "DeviceInternalId", "Stock.Device");
            this.DropForeignKey("Stock.DeviceInformation", "DeviceInternalId", "Stock.Device");
            this.DropForeignKey("Stock.ItemDeviceAssignment", "ItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.ItemTranslation", "ItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.ServiceCalibration", "ItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.SparePartRelation", "SparePartInternalId", "Stock.Item");
            this.DropForeignKey("Stock.SparePartRelation", "ItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.ItemLocationAssignment", "LocationInternalId", "Stock.StockLocation");
            this.DropForeignKey("Stock.StockLocation", "StorageModuleInternalId", "Stock.StorageModule");
            this.DropForeignKey("Stock.StockLocation", "StorageDeviceInternalId", "Stock.StorageDevice");
            this.DropForeignKey("Stock.StorageModule", "StorageDeviceInternalId", "Stock.StorageDevice");
            this.DropForeignKey("Stock.StorageDeviceAcl", "InternalStorageDeviceId", "Stock.StorageDevice");
            this.DropForeignKey("Stock.SerializedItemInstance", "StockLocationInternalId", "Stock.StockLocation");
            this.DropForeignKey("Stock.SerializedItemInstance", "ItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.StockLocationAcl", "InternalStockLocationId", "Stock.StockLocation");
            this.DropForeignKey("Stock.ItemLocationAssignment", "ItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.ItemLocationAssignmentAcl", "InternalItemLocationAssignmentId", "Stock.ItemLocationAssignment");
            this.DropForeignKey("Stock.Document", "ItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.Item", "CategoryInternalId", "Stock.ItemCategory");
            this.DropForeignKey("Stock.ItemCategory", "ParentInternalId", "Stock.ItemCategory");
            this.DropForeignKey("Stock.Item", "AlternativeItemInternalId", "Stock.Item");
            this.DropForeignKey("Stock.ItemAcl", "InternalItemId", "Stock.Item");
            this.DropForeignKey("Stock.ItemDeviceAssignment", "DeviceInternalId", "Stock.Device");
            this.DropForeignKey("Stock.ItemDeviceAssignmentAcl", "InternalItemDeviceAssignmentId", "Stock.ItemDeviceAssignment");
            this.DropForeignKey("Stock.DeviceAcl", "InternalDeviceId", "Stock.Device");
            this.DropIndex("Stock.CostAllocationUnitAcl", new[] { "UnitInternalId" });
            this.DropIndex("Stock.CostAllocationUnit", new[] { "InternalDefintionId" });
            this.DropIndex("Stock.CostAllocationUnit", new[] { "InternalParentId" });
            this.DropIndex("Stock.CostAllocationDefinitionAcl", new[] { "DefinitionInternalId" });
            this.DropIndex("Stock.CostAllocationDefinition", new[] { "InternalLevelId" });
            this.DropIndex("Stock.CostAllocationLevelAcl", new[] { "LevelInternalId" });
            this.DropIndex("Stock.InventoryItemAssignment", new[] { "InternalInventoryId" });
            this.DropIndex("Stock.Inventory", new[] { "InternalDeviceId" });
            this.DropIndex("Stock.ReturnCostAllocation", new[] { "ReturnInternalId" });
            this.DropIndex("Stock.PickCostAllocation", new[] { "PickInternalId" });
            this.DropIndex("Stock.ItemLocationQuantity", new[] { "ItemLocationAssignmentInternalId" });
            this.DropIndex("Stock.ItemAction", new[] { "ItemActionListInternalId" });
            this.DropIndex("Stock.ItemActionListAcl", new[] { "InternalItemActionListId" });
            this.DropIndex("Stock.StockAcl", new[] { "InternalStockId" });
            this.DropIndex("Stock.Stock", new[] { "CentralStockInternalId" });
            this.DropIndex("Stock.DeviceSettings", new[] { "DeviceInternalId" });
            this.DropIndex("Stock.DeviceInformation", new[] { "DeviceInternalId" });
            this.DropIndex("Stock.ItemTranslation", new[] { "ItemInternalId" });
            this.DropIndex("Stock.ServiceCalibration", new[] { "ItemInternalId" });
            this.DropIndex("Stock.SparePartRelation", new[] { "SparePartInternalId" });
            this.DropIndex("Stock.SparePartRelation", new[] { "ItemInternalId" });
            this.DropIndex("Stock.StorageModule", new[] { "StorageDeviceInternalId" });
            this.DropIndex("Stock.StorageDeviceAcl", new[] { "InternalStorageDeviceId" });
            this.DropIndex("Stock.StorageDevice", new[] { "DeviceInternalId" });
            this.DropIndex("Stock.SerializedItemInstance", new[] { "StockLocationInternalId" });
            this.DropIndex("Stock.SerializedItemInstance", new[] { "ItemInternalId" });
            this.DropIndex("Stock.StockLocationAcl", new[] { "InternalStockLocationId" });
            this.DropIndex("Stock.StockLocation", new[] { "StorageModuleInternalId" });
            this.DropIndex("Stock.StockLocation", new[] { "StorageDeviceInternalId" });
            this.DropIndex("Stock.ItemLocationAssignmentAcl", new[] { "InternalItemLocationAssignmentId" });
            this.DropIndex("Stock.ItemLocationAssignment", new[] { "LocationInternalId" });
            this.DropIndex("Stock.ItemLocationAssignment", new[] { "ItemInternalId" });
            this.DropIndex("Stock.Document", new[] { "ItemInternalId" });
            this.DropIndex("Stock.ItemCategory", new[] { "ParentInternalId" });
            this.DropIndex("Stock.ItemAcl", new[] { "InternalItemId" });
            this.DropIndex("Stock.Item", new[] { "AlternativeItemInternalId" });
            this.DropIndex("Stock.Item", new[] { "CategoryInternalId" });
            this.DropIndex("Stock.ItemDeviceAssignmentAcl", new[] { "InternalItemDeviceAssignmentId" });
            this.DropIndex("Stock.ItemDeviceAssignment", new[] { "DeviceInternalId" });
            this.DropIndex("Stock.ItemDeviceAssignment", new[] { "ItemInternalId" });
            this.DropIndex("Stock.DeviceAcl", new[] { "InternalDeviceId" });
            this.DropIndex("Stock.Device", new[] { "StockInternalId" });
            this.DropTable(
                "Stock.VendorSettings",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_VendorSettings_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_VendorSettings_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable("Stock.Event");
            this.DropTable(
                "Stock.SettingsView",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_SettingsView_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_SettingsView_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable("Stock.TranslationEntry");
            this.DropTable(
                "Stock.PickQuantityRestriction",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_PickQuantityRestriction_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_PickQuantityRestriction_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.TimePeriodQuantityRestriction",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_TimePeriodQuantityRestriction_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_TimePeriodQuantityRestriction_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ShiftQuantityRestriction",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ShiftQuantityRestriction_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ShiftQuantityRestriction_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.EntityThumbnail",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_EntityThumbnail_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_EntityThumbnail_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.CostAllocationStructure",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationStructure_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationStructure_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.CostAllocationUnitAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationUnitAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationUnitAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.CostAllocationUnit",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationUnit_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationUnit_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.CostAllocationDefinitionAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationDefinitionAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationDefinitionAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.CostAllocationDefinition",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationDefinition_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationDefinition_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.CostAllocationLevelAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationLevelAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationLevelAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.CostAllocationLevel",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_CostAllocationLevel_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_CostAllocationLevel_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ShopFloorPrivileges",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ShopFloorPrivileges_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ShopFloorPrivileges_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.EntityPermission",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_EntityPermission_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_EntityPermission_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.InventoryItemAssignment",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_InventoryItemAssignment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_InventoryItemAssignment_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.Inventory",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Inventory_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Inventory_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ReturnCostAllocation",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ReturnCostAllocation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ReturnCostAllocation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.Return",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Return_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Return_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Scrap_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Scrap_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.PickCostAllocation",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_PickCostAllocation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_PickCostAllocation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.Pick",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Pick_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Pick_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemActionQuantity",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemActionQuantity_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemActionQuantity_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemLocationQuantity",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemLocationQuantity_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "dbo.DailyUseSerializedItemInstance",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DailyUseSerializedItemInstance_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.DailyUseItemLocationAssignment",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DailyUseItemLocationAssignment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.DailyUseItemDeviceAssignment",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DailyUseItemDeviceAssignment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemImage",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemImage_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemImage_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemAction",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemAction_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemAction_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemActionListAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemActionListAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemActionListAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemActionList",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemActionList_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemActionList_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.StockAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StockAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StockAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.Stock",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Stock_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Stock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.DeviceSettings",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DeviceSettings_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.DeviceInformation",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DeviceInformation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_DeviceInformation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemTranslation",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemTranslation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemTranslation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ServiceCalibration",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ServiceCalibration_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ServiceCalibration_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.SparePartRelation",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_SparePartRelation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_SparePartRelation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.StorageModule",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StorageModule_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StorageModule_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.StorageDeviceAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StorageDeviceAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StorageDeviceAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.StorageDevice",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StorageDevice_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StorageDevice_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.SerializedItemInstance",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_SerializedItemInstance_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_SerializedItemInstance_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.StockLocationAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StockLocationAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StockLocationAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.StockLocation",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_StockLocation_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_StockLocation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemLocationAssignmentAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemLocationAssignmentAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemLocationAssignmentAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemLocationAssignment",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemLocationAssignment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemLocationAssignment_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.Document",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Document_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Document_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemCategory",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemCategory_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemCategory_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.Item",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Item_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Item_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemDeviceAssignmentAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemDeviceAssignmentAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemDeviceAssignmentAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.ItemDeviceAssignment",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_ItemDeviceAssignment_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_ItemDeviceAssignment_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.DeviceAcl",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_DeviceAcl_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_DeviceAcl_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
            this.DropTable(
                "Stock.Device",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "DynamicFilter_Device_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_Device_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    });
        }
    }
}
