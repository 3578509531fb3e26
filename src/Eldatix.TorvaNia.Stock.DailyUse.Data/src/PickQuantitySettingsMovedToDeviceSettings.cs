namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class PickQuantitySettingsMovedToDeviceSettings : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.DeviceSettings", "PickQuantityType", c => c.Int(nullable: false, defaultValue: 1));
            AddColumn("Stock.DeviceSettings", "DefaultPickQuantity", c => c.Int(nullable: false, defaultValue: 1));
        }
        
        public override void Down()
        {
            DropColumn("Stock.DeviceSettings", "DefaultPickQuantity");
            DropColumn("Stock.DeviceSettings", "PickQuantityType");
        }
    }
}
