namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Linq;
    using Configuration;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class InternalId_BrandSpecific_Update : DbMigration
    {
        public override void Up()
        {
            if (!ConnectivitySettings.Instance.IsOnPremise)
            {
                return;
            }

            if (SecuritySettings.Instance.Brands?.Count != 1)
            {
                return;
            }

            if (!ProductionBrandToModifier.ContainsKey(SecuritySettings.Instance.Brands.Single()))
            {
                return;
            }

            if (ProductionAddresses.All(address =>
                ConnectivitySettings.Instance.AdministrationBaseUri?.ToLower().Contains(address.ToLower()) != true))
            {
                return;
            }

            var modifier = ProductionBrandToModifier[SecuritySettings.Instance.Brands.Single()];

            var tableIdUpdateList = new Dictionary<string, string[]>
            {
                { "Stock.CodeEntity", new[] { "InternalId" } },
                { "Stock.CostAllocationDefinition", new[] { "InternalId", "InternalLevelId" } },
                { "Stock.CostAllocationDefinitionAcl", new[] { "InternalId", "DefinitionInternalId" } },
                { "Stock.CostAllocationInstance", new[] { "InternalId", "InternalParentId", "InternalDefintionId" } },
                { "Stock.CostAllocationInstanceAcl", new[] { "InternalId", "UnitInternalId" } },
                { "Stock.CostAllocationLevel", new[] { "InternalId", "LevelTypeInternalId" } },
                { "Stock.CostAllocationLevelAcl", new[] { "InternalId", "LevelInternalId" } },
                { "Stock.CostAllocationLevelType", new[] { "InternalId" } },
                { "Stock.CostAllocationStructure", new[] { "InternalId" } },
                { "Stock.Device", new[] { "InternalId", "StockInternalId" } },
                { "Stock.DeviceAcl", new[] { "InternalId", "InternalDeviceId" } },
                { "Stock.DeviceInformation", new[] { "InternalId", "DeviceInternalId" } },
                { "Stock.DeviceSettings", new[] { "InternalId", "DeviceInternalId" } },
                { "Stock.Document", new[] { "InternalId", "ItemInternalId" } },
                { "Stock.EntityPermission", new[] { "InternalId" } },
                { "Stock.EntityThumbnail", new[] { "InternalId" } },
                { "Stock.Inventory", new[] { "InternalDeviceId" } },
                { "Stock.Item", new[] { "InternalId", "CategoryInternalId", "AlternativeItemInternalId" } },
                { "Stock.ItemAcl", new[] { "InternalId", "InternalItemId" } },
                { "Stock.ItemCategory", new[] { "InternalId", "ParentInternalId" } },
                { "Stock.ItemDeviceAssignment", new[] { "InternalId", "ItemInternalId", "DeviceInternalId" } },
                { "Stock.ItemImage", new[] { "InternalId" } },
                { "Stock.ItemLocationAssignment", new[] { "InternalId", "ItemInternalId", "LocationInternalId" } },
                { "Stock.ItemLocationQuantity", new[] { "ItemLocationAssignmentInternalId" } },
                { "Stock.ItemNotification", new[] { "InternalId", "ItemInternalId" } },
                { "Stock.ManufacturerSettings", new[] { "InternalId" } },
                { "Stock.PickQuantityRestriction", new[] { "InternalId" } },
                { "Stock.SerializedItemInstance", new[] { "InternalId", "ItemInternalId", "StockLocationInternalId" } },
                { "Stock.ServiceCalibration", new[] { "InternalId", "ItemInternalId" } },
                { "Stock.ShiftQuantityRestriction", new[] { "InternalId" } },
                { "Stock.ShopFloorPrivileges", new[] { "InternalId" } },
                { "Stock.SparePartRelation", new[] { "InternalId", "ItemInternalId", "SparePartInternalId" } },
                { "Stock.Stock", new[] { "InternalId", "CentralStockInternalId" } },
                { "Stock.StockAcl", new[] { "InternalId", "InternalStockId" } },
                { "Stock.StockLocation", new[] { "InternalId", "StorageDeviceInternalId", "StorageModuleInternalId" } },
                { "Stock.StorageDevice", new[] { "InternalId", "DeviceInternalId" } },
                { "Stock.StorageDeviceAcl", new[] { "InternalId", "InternalStorageDeviceId" } },
                { "Stock.StorageModule", new[] { "InternalId", "StorageDeviceInternalId" } },
                { "Stock.TimePeriodQuantityRestriction", new[] { "InternalId" } },
                { "Stock.VendorSettings", new[] { "InternalId" } }
            };

            foreach (var tableIds in tableIdUpdateList.Keys)
            {
                Sql("alter table " + tableIds + " nocheck constraint all");
            }

            Sql("delete from Stock.ItemTranslation");
            Sql("delete from Stock.TranslationEntry");

            foreach (var idList in tableIdUpdateList)
            {
                var sql = string.Join(", ", idList.Value.Select(field => string.Format("{0} = {1} + {2}", field, field, modifier)));

                var insideClause = string.Format("update {0} set {1} where {2} < {3}", idList.Key, sql, idList.Value.First(), modifier);

                Sql(insideClause);
            }

            foreach (var tableIds in tableIdUpdateList.Keys)
            {
                Sql("alter table " + tableIds + " with check check constraint all");
            }
        }

        public override void Down()
        {
        }

        private static readonly Dictionary<int, int> ProductionBrandToModifier =
            new Dictionary<int, int>
            {
                [1] = 4000000,
                [3] = 3000000,
                [4] = 2000000,
                [5] = 1000000
            };

        private static readonly string[] ProductionAddresses = new[]
        {
             "site-one.example",
             "site-two.example",
             "site-three.example",
             "site-four.example",
             "site-five.example"
        };
    }
}
