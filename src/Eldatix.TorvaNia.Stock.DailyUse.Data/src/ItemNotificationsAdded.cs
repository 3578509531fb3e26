namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class ItemNotificationsAdded : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ItemNotificationsAdded));
        
        public override void Up()
        {
            CreateTable(
                "Stock.ItemNotification",
                c => new
                    {
                        InternalId = c.Int(nullable: false, identity: true),
                        AddedInStock = c.Boolean(nullable: false),
                        AddedUsingApp = c.Boolean(nullable: false),
                        AssociatedUserEmail = c.String(maxLength: 400),
                        BelowCriticalLevel = c.Boolean(nullable: false),
                        BelowMinimum = c.Boolean(nullable: false),
                        BelowMinimumEmail1 = c.String(maxLength: 400),
                        CreatedBy = c.String(maxLength: 50),
                        CreatedDate = c.DateTimeOffset(nullable: false, precision: 7),
                        CriticalLevelEmail1 = c.String(maxLength: 400),
                        CriticalLevelEmail2 = c.String(maxLength: 400),
                        CriticalLevelEmail3 = c.String(maxLength: 400),
                        CriticalLevelEmail4 = c.String(maxLength: 400),
                        CriticalLevelEmail5 = c.String(maxLength: 400),
                        CriticalLevelEmail6 = c.String(maxLength: 400),
                        DepotInternalId = c.String(nullable: false, maxLength: 50),
                        ItemInternalId = c.String(nullable: false, maxLength: 50),
                        LastModifiedBy = c.String(maxLength: 50),
                        LastModifiedDate = c.DateTimeOffset(nullable: false, precision: 7),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ItemNotification_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_ItemNotification_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.InternalId)
                .ForeignKey("Stock.Item", t => t.ItemInternalId, cascadeDelete: true)
                .Index(t => t.ItemInternalId);
            
            AddColumn("Stock.Item", "CriticalLevel", c => c.Int(nullable: false));
            AddColumn("Stock.SerializedItemInstance", "DueDate", c => c.DateTimeOffset(precision: 7));
            AddColumn("Stock.DailyUseSerializedItemInstance", "DueDate", c => c.DateTimeOffset(precision: 7));
        }
        
        public override void Down()
        {
            DropForeignKey("Stock.ItemNotification", "ItemInternalId", "Stock.Item");
            DropIndex("Stock.ItemNotification", new[] { "ItemInternalId" });
            DropColumn("Stock.DailyUseSerializedItemInstance", "DueDate");
            DropColumn("Stock.SerializedItemInstance", "DueDate");
            DropColumn("Stock.Item", "CriticalLevel");
            DropTable("Stock.ItemNotification",
                new Dictionary<string, object>
                {
                    { "DynamicFilter_ItemNotification_CustomerId", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_ItemNotification_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
        {
            get { return "201612181055528_ItemNotificationsAdded"; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
