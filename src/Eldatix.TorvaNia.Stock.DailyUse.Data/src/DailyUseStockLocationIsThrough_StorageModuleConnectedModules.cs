namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class DailyUseStockLocationIsThrough_StorageModuleConnectedModules : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(DailyUseStockLocationIsThrough_StorageModuleConnectedModules));

        string IMigrationMetadata.Id
        {
            get { return "201906060806107_DailyUseStockLocationIsThrough_StorageModuleConnectedModules"; }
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
            AddColumn("Stock.StorageModule", "ConnectedModuleId", c => c.String(nullable: true, maxLength: 50));
            AddColumn("Stock.StorageModule", "ConnectedModuleInternalId", c => c.Int());
            AddColumn("Stock.DailyUseStockLocation", "IsThrough", c => c.Boolean(nullable: false, defaultValue: false));
            CreateIndex("Stock.StorageModule", "ConnectedModuleInternalId");
            AddForeignKey("Stock.StorageModule", "ConnectedModuleInternalId", "Stock.StorageModule", "InternalId");
            Sql(@"IF EXISTS (SELECT [Id] FROM [Stock].[StorageModule] WHERE [Address] = '111' AND [ConnectedModuleId] IS NULL)
                    BEGIN
	                    UPDATE m 
		                    SET [ConnectedModuleId] = (SELECT [Id] FROM [Stock].[StorageModule] WHERE [Address] = '115' AND [StorageDeviceInternalId] = m.[StorageDeviceInternalId]), 
			                    [ConnectedModuleInternalId] = (SELECT [InternalId] FROM [Stock].[StorageModule] WHERE [Address] = '115' AND [StorageDeviceInternalId] = m.[StorageDeviceInternalId])
		                    FROM [Stock].[StorageModule] m
		                    JOIN [Stock].[StorageDevice] d ON d.[InternalId] = m.[StorageDeviceInternalId]
		                    WHERE m.[Address] = '111' AND m.[ConnectedModuleId] IS NULL AND d.[Manufacturer] = 'AutoCribTX750'
                    END

                IF EXISTS (SELECT [Id] FROM [Stock].[StorageModule] WHERE [Address] = '115' AND [ConnectedModuleId] IS NULL)
                BEGIN
	                UPDATE m 
		                SET [ConnectedModuleId] = (SELECT [Id] FROM [Stock].[StorageModule] WHERE [Address] = '111' AND [StorageDeviceInternalId] = m.[StorageDeviceInternalId]), 
			                [ConnectedModuleInternalId] = (SELECT [InternalId] FROM [Stock].[StorageModule] WHERE [Address] = '111' AND [StorageDeviceInternalId] = m.[StorageDeviceInternalId])
		                FROM [Stock].[StorageModule] m
		                JOIN [Stock].[StorageDevice] d ON d.[InternalId] = m.[StorageDeviceInternalId]
		                WHERE m.[Address] = '115' AND m.[ConnectedModuleId] IS NULL AND d.[Manufacturer] = 'AutoCribTX750'
                END

                IF EXISTS (SELECT [Id] FROM [Stock].[StorageModule] WHERE [Address] = '121' AND [ConnectedModuleId] IS NULL)
                BEGIN
	                UPDATE m 
		                SET [ConnectedModuleId] = (SELECT [Id] FROM [Stock].[StorageModule] WHERE [Address] = '125' AND [StorageDeviceInternalId] = m.[StorageDeviceInternalId]), 
			                [ConnectedModuleInternalId] = (SELECT [InternalId] FROM [Stock].[StorageModule] WHERE [Address] = '125' AND [StorageDeviceInternalId] = m.[StorageDeviceInternalId])
		                FROM [Stock].[StorageModule] m
		                JOIN [Stock].[StorageDevice] d ON d.[InternalId] = m.[StorageDeviceInternalId]
		                WHERE m.[Address] = '121' AND m.[ConnectedModuleId] IS NULL AND d.[Manufacturer] = 'AutoCribTX750'
                END

                IF EXISTS (SELECT [Id] FROM [Stock].[StorageModule] WHERE [Address] = '125' AND [ConnectedModuleId] IS NULL)
                BEGIN
	                UPDATE m 
		                SET [ConnectedModuleId] = (SELECT [Id] FROM [Stock].[StorageModule] WHERE [Address] = '121' AND [StorageDeviceInternalId] = m.[StorageDeviceInternalId]), 
			                [ConnectedModuleInternalId] = (SELECT [InternalId] FROM [Stock].[StorageModule] WHERE [Address] = '121' AND [StorageDeviceInternalId] = m.[StorageDeviceInternalId])
		                FROM [Stock].[StorageModule] m
		                JOIN [Stock].[StorageDevice] d ON d.[InternalId] = m.[StorageDeviceInternalId]
		                WHERE m.[Address] = '125' AND m.[ConnectedModuleId] IS NULL AND d.[Manufacturer] = 'AutoCribTX750'
                END

                IF EXISTS (SELECT [Id] FROM [Stock].[StorageModule] WHERE [Address] = '131' AND [ConnectedModuleId] IS NULL)
                BEGIN
	                UPDATE m 
		                SET [ConnectedModuleId] = (SELECT [Id] FROM [Stock].[StorageModule] WHERE [Address] = '135' AND [StorageDeviceInternalId] = m.[StorageDeviceInternalId]), 
			                [ConnectedModuleInternalId] = (SELECT [InternalId] FROM [Stock].[StorageModule] WHERE [Address] = '135' AND [StorageDeviceInternalId] = m.[StorageDeviceInternalId])
		                FROM [Stock].[StorageModule] m
		                JOIN [Stock].[StorageDevice] d ON d.[InternalId] = m.[StorageDeviceInternalId]
		                WHERE m.[Address] = '131' AND m.[ConnectedModuleId] IS NULL AND d.[Manufacturer] = 'AutoCribTX750'
                END

                IF EXISTS (SELECT [Id] FROM [Stock].[StorageModule] WHERE [Address] = '135' AND [ConnectedModuleId] IS NULL)
                BEGIN
	                UPDATE m 
		                SET [ConnectedModuleId] = (SELECT [Id] FROM [Stock].[StorageModule] WHERE [Address] = '131' AND [StorageDeviceInternalId] = m.[StorageDeviceInternalId]), 
			                [ConnectedModuleInternalId] = (SELECT [InternalId] FROM [Stock].[StorageModule] WHERE [Address] = '131' AND [StorageDeviceInternalId] = m.[StorageDeviceInternalId])
		                FROM [Stock].[StorageModule] m
		                JOIN [Stock].[StorageDevice] d ON d.[InternalId] = m.[StorageDeviceInternalId]
		                WHERE m.[Address] = '135' AND m.[ConnectedModuleId] IS NULL AND d.[Manufacturer] = 'AutoCribTX750'
                END");
        }
        
        public override void Down()
        {
            DropForeignKey("Stock.StorageModule", "ConnectedModuleInternalId", "Stock.StorageModule");
            DropIndex("Stock.StorageModule", new[] { "ConnectedModuleInternalId" });
            DropColumn("Stock.DailyUseStockLocation", "IsThrough");
            DropColumn("Stock.StorageModule", "ConnectedModuleInternalId");
            DropColumn("Stock.StorageModule", "ConnectedModuleId");
        }
    }
}
