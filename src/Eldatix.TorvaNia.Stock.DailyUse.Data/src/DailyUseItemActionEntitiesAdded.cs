namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;

    [System.CodeDom.Compiler.GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class DailyUseItemActionEntitiesAdded : DbMigration, IMigrationMetadata
    {
        private readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(DailyUseItemActionEntitiesAdded));

        public override void Up()
        {
            CreateTable(
                "Stock.DailyUseItemActionList",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        MaterialNumber = c.String(maxLength: 50),
                        CustomerId = c.Int(nullable: false),
                        IsStatic = c.Boolean(nullable: false),
                        ErrorMessage = c.String(maxLength: 100),
                        Remark = c.String(nullable: false, maxLength: 100),
                        StorageAreaCode = c.String(maxLength: 100),
                        BinLocationCode = c.String(maxLength: 50),
                        CustomerNumber = c.String(nullable: false, maxLength: 50),
                        SubWarehouse = c.String(maxLength: 50),
                        Description = c.String(maxLength: 400),
                        Quantity = c.Int(nullable: false),
                        Plant = c.String(nullable: false, maxLength: 50),
                        IsProcessed = c.Int(nullable: false),
                        IsVoidScanning = c.Boolean(nullable: false),
                        CreatedById = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedOn = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_DailyUseItemActionList_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);

            CreateTable(
                "Stock.DailyUseItemAction",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        MaterialNumber = c.String(nullable: false, maxLength: 50),
                        CustomerNumber = c.String(nullable: false, maxLength: 50),
                        StorageAreaCode = c.String(maxLength: 50),
                        Remarks = c.String(maxLength: 100),
                        BaseUnitOfMeasure = c.String(maxLength: 50),
                        CustomerId = c.Short(nullable: false),
                        IsItemUpdated = c.Short(),
                        IsSuccessfull = c.Short(),
                        IsFailed = c.Short(),
                        IsProcessedInERP = c.Short(),
                        ConsumptionQuantity = c.Decimal(precision: 18, scale: 2),
                        DailyUseItemActionListId = c.Int(nullable: false),
                        BinLocationCode = c.String(nullable: false, maxLength: 50),
                        IsProcessed = c.Int(nullable: false),
                        IsVoidScanning = c.Boolean(nullable: false),
                        CreatedById = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false, maxLength: 50),
                        CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
                        ModifiedBy = c.String(nullable: false, maxLength: 50),
                        ModifiedOn = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_DailyUseItemAction_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId);
        }
        
        public override void Down()
        {
            DropTable("Stock.DailyUseItemAction",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_DailyUseItemAction_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("Stock.DailyUseItemActionList",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_DailyUseItemActionList_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201804240920304_DailyUseItemActionEntitiesAdded"; }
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
