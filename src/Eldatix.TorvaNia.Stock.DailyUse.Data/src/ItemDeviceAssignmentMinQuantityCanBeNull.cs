namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class ItemDeviceAssignmentMinQuantityCanBeNull : DbMigration
    {
        public override void Up()
        {
            AlterColumn("Stock.ItemDeviceAssignment", "MinQuantity", c => c.Short());
            AlterColumn("Stock.DailyUseItemDeviceAssignment", "MinQuantity", c => c.Short());
        }
        
        public override void Down()
        {
            AlterColumn("Stock.DailyUseItemDeviceAssignment", "MinQuantity", c => c.Short(nullable: false));
            AlterColumn("Stock.ItemDeviceAssignment", "MinQuantity", c => c.Short(nullable: false));
        }
    }
}
