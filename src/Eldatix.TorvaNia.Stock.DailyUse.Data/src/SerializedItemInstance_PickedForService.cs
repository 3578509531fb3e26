/*
 * Adds a required IsPickedForService flag, with a false default for existing rows, to both the
 * serialized item instance table and its daily-use counterpart; Down drops the two columns in
 * reverse order.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class SerializedItemInstance_PickedForService : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.SerializedItemInstance", "IsPickedForService", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Stock.DailyUseSerializedItemInstance", "IsPickedForService", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.DailyUseSerializedItemInstance", "IsPickedForService");
            DropColumn("Stock.SerializedItemInstance", "IsPickedForService");
        }
    }
}
