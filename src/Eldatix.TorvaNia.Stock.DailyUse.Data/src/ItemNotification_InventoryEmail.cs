namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class ItemNotification_InventoryEmail : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ItemNotification_InventoryEmail));
        
        string IMigrationMetadata.Id
        {
            get { return "201912060716207_ItemNotification_InventoryEmail"; }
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
            AddColumn("Stock.ItemNotification", "InventoryIsEmail", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.ItemNotification", "InventoryIsNotification", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.ItemNotification", "InventoryNotificationMessage", c => c.String(maxLength: 400));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ItemNotification", "InventoryNotificationMessage");
            DropColumn("Stock.ItemNotification", "InventoryIsNotification");
            DropColumn("Stock.ItemNotification", "InventoryIsEmail");
        }
    }
}
