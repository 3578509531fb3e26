namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class HandlingServiceRemoved : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(HandlingServiceRemoved));
        
        public override void Up()
        {
            DropIndex("Stock.StockLocation", "IXR_StockLocation_180221");
            DropColumn("Stock.StockLocation", "HandlingService");
            Sql(@"  CREATE NONCLUSTERED INDEX [IXR_StockLocation_180221] 
                    ON [Stock].[StockLocation] ([CustomerId]) 
                    INCLUDE ([CreatedBy], [CreatedOn], [DimensionX], [DimensionY], [DimensionZ], [HandlingRecycle], [LastModified], [ModifiedBy], [Name], [StorageDeviceId], [StorageDeviceInternalId], [StorageModuleId], [StorageModuleInternalId], [Version], [X], [Y], [Z]);");
            DropColumn("Stock.DailyUseStockLocation", "HandlingService");
        }
        
        public override void Down()
        {
            AddColumn("Stock.DailyUseStockLocation", "HandlingService", c => c.Boolean(nullable: false));
            AddColumn("Stock.StockLocation", "HandlingService", c => c.Boolean(nullable: false));
        }

        string IMigrationMetadata.Id
        {
            get { return "201803080817402_HandlingServiceRemoved"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
