namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class IsLockedRemovedFromDevice : DbMigration
    {
        public override void Up()
        {
            DropColumn("Stock.Device", "IsLocked");
            DropColumn("Stock.Device", "LockedOn");
        }
        
        public override void Down()
        {
            AddColumn("Stock.Device", "LockedOn", c => c.DateTimeOffset(precision: 7));
            AddColumn("Stock.Device", "IsLocked", c => c.Boolean());
        }
    }
}
