namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;    
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class ItemActionDeviceAdded : DbMigration, IMigrationMetadata
    {
        private readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(ItemActionDeviceAdded));
        
        string IMigrationMetadata.Id
        {
            get { return "201612091344004_ItemActionDeviceAdded"; }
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
            AddColumn("Stock.ItemAction", "DeviceId", c => c.String(maxLength: 50));
            AddColumn("Stock.ItemAction", "DeviceName", c => c.String(maxLength: 100));
            AlterColumn("Stock.ItemActionList", "DeviceName", c => c.String(maxLength: 100));
            AlterColumn("Stock.ItemActionList", "DeviceId", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            AlterColumn("Stock.ItemActionList", "DeviceId", c => c.String(nullable: false, maxLength: 50));
            AlterColumn("Stock.ItemActionList", "DeviceName", c => c.String(nullable: false, maxLength: 100));
            DropColumn("Stock.ItemAction", "DeviceName");
            DropColumn("Stock.ItemAction", "DeviceId");
        }
    }
}
