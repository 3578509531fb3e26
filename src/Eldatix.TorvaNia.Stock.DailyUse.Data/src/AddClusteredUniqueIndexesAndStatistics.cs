namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class AddClusteredUniqueIndexesAndStatistics : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddClusteredUniqueIndexesAndStatistics));
        
        string IMigrationMetadata.Id
        {
            get { return "201701031539586_AddClusteredUniqueIndexesAndStatistics"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            this.CreateEntityUniqueClusteredIndex("UQC_StorageDevice", "Stock", "StorageDevice");
            this.CreateEntityUniqueClusteredIndex("UQC_StorageModule", "Stock", "StorageModule");
            this.CreateEntityUniqueClusteredIndex("UQC_StockLocation", "Stock", "StockLocation");
            this.CreateEntityUniqueClusteredIndex("UQC_Item", "Stock", "Item");
            this.CreateEntityUniqueClusteredIndex("UQC_ItemDeviceAssignment", "Stock", "ItemDeviceAssignment");
            this.CreateEntityUniqueClusteredIndex("UQC_ItemLocationAssignment", "Stock", "ItemLocationAssignment");

            Sql("CREATE STATISTICS StorageDeviceStatistics_Id ON [Stock].[StorageDevice]([Id])");
            Sql("CREATE STATISTICS StorageDeviceStatistics_IsDeleted ON [Stock].[StorageDevice]([IsDeleted])");
            Sql("CREATE STATISTICS StorageDeviceStatistics_CustomerId ON [Stock].[StorageDevice]([CustomerId])");
            Sql("UPDATE STATISTICS [Stock].[StorageDevice]");

            Sql("CREATE STATISTICS StorageModuleStatistics_Id ON [Stock].[StorageModule]([Id])");
            Sql("CREATE STATISTICS StorageModuleStatistics_IsDeleted ON [Stock].[StorageModule]([IsDeleted])");
            Sql("CREATE STATISTICS StorageModuleStatistics_CustomerId ON [Stock].[StorageModule]([CustomerId])");
            Sql("UPDATE STATISTICS [Stock].[StorageModule]");

            Sql("CREATE STATISTICS StockLocationStatistics_Id ON [Stock].[StockLocation]([Id])");
            Sql("CREATE STATISTICS StockLocationStatistics_IsDeleted ON [Stock].[StockLocation]([IsDeleted])");
            Sql("CREATE STATISTICS StockLocationStatistics_CustomerId ON [Stock].[StockLocation]([CustomerId])");
            Sql("UPDATE STATISTICS [Stock].[StockLocation]");

            Sql("CREATE STATISTICS ItemStatistics_Id ON [Stock].[Item]([Id])");
            Sql("CREATE STATISTICS ItemStatistics_IsDeleted ON [Stock].[Item]([IsDeleted])");
            Sql("CREATE STATISTICS ItemStatistics_CustomerId ON [Stock].[Item]([CustomerId])");
            Sql("UPDATE STATISTICS [Stock].[Item]");

            Sql("CREATE STATISTICS ItemDeviceAssignmentStatistics_Id ON [Stock].[ItemDeviceAssignment]([Id])");
            Sql("CREATE STATISTICS ItemDeviceAssignmentStatistics_IsDeleted ON [Stock].[ItemDeviceAssignment]([IsDeleted])");
            Sql("CREATE STATISTICS ItemDeviceAssignmentStatistics_CustomerId ON [Stock].[ItemDeviceAssignment]([CustomerId])");
            Sql("UPDATE STATISTICS [Stock].[ItemDeviceAssignment]");

            Sql("CREATE STATISTICS ItemLocationAssignmentStatistics_Id ON [Stock].[ItemLocationAssignment]([Id])");
            Sql("CREATE STATISTICS ItemLocationAssignmentStatistics_IsDeleted ON [Stock].[ItemLocationAssignment]([IsDeleted])");
            Sql("CREATE STATISTICS ItemLocationAssignmentStatistics_CustomerId ON [Stock].[ItemLocationAssignment]([CustomerId])");
            Sql("UPDATE STATISTICS [Stock].[ItemLocationAssignment]");
        }
        
        public override void Down()
        {
            Sql("DROP INDEX [UQC_StorageDevice] ON [Stock].[StorageDevice]");
            Sql("DROP INDEX [UQC_StorageModule] ON [Stock].[StorageModule]");
            Sql("DROP INDEX [UQC_StockLocation] ON [Stock].[StockLocation]");
            Sql("DROP INDEX [UQC_Item] ON [Stock].[Item]");
            Sql("DROP INDEX [UQC_ItemDeviceAssignment] ON [Stock].[ItemDeviceAssignment]");
            Sql("DROP INDEX [UQC_ItemLocationAssignment] ON [Stock].[ItemLocationAssignment]");

            Sql("DROP STATISTICS [Stock].[StorageDevice].[StorageDeviceStatistics_Id]");
            Sql("DROP STATISTICS [Stock].[StorageDevice].[StorageDeviceStatistics_IsDeleted]");
            Sql("DROP STATISTICS [Stock].[StorageDevice].[StorageDeviceStatistics_CustomerId]");
            Sql("UPDATE STATISTICS [Stock].[StorageDevice]");

            Sql("DROP STATISTICS [Stock].[StorageModule].[StorageModuleStatistics_Id]");
            Sql("DROP STATISTICS [Stock].[StorageModule].[StorageModuleStatistics_IsDeleted]");
            Sql("DROP STATISTICS [Stock].[StorageModule].[StorageModuleStatistics_CustomerId]");
            Sql("UPDATE STATISTICS [Stock].[StorageModule]");

            Sql("DROP STATISTICS [Stock].[StockLocation].[StockLocationStatistics_Id]");
            Sql("DROP STATISTICS [Stock].[StockLocation].[StockLocationStatistics_IsDeleted]");
            Sql("DROP STATISTICS [Stock].[StockLocation].[StockLocationStatistics_CustomerId]");
            Sql("UPDATE STATISTICS [Stock].[StockLocation]");

            Sql("DROP STATISTICS [Stock].[Item].[ItemStatistics_Id]");
            Sql("DROP STATISTICS [Stock].[Item].[ItemStatistics_IsDeleted]");
            Sql("DROP STATISTICS [Stock].[Item].[ItemStatistics_CustomerId]");
            Sql("UPDATE STATISTICS [Stock].[Item]");

            Sql("DROP STATISTICS [Stock].[ItemDeviceAssignment].[ItemDeviceAssignmentStatistics_Id]");
            Sql("DROP STATISTICS [Stock].[ItemDeviceAssignment].[ItemDeviceAssignmentStatistics_IsDeleted]");
            Sql("DROP STATISTICS [Stock].[ItemDeviceAssignment].[ItemDeviceAssignmentStatistics_CustomerId]");
            Sql("UPDATE STATISTICS [Stock].[ItemDeviceAssignment]");

            Sql("DROP STATISTICS [Stock].[ItemLocationAssignment].[ItemLocationAssignmentStatistics_Id]");
            Sql("DROP STATISTICS [Stock].[ItemLocationAssignment].[ItemLocationAssignmentStatistics_IsDeleted]");
            Sql("DROP STATISTICS [Stock].[ItemLocationAssignment].[ItemLocationAssignmentStatistics_CustomerId]");
            Sql("UPDATE STATISTICS [Stock].[ItemLocationAssignment]");
        }
    }
}
