/*
 * Schema migration that introduces lot-number tracking. It adds a per-item flag and a nullable
 * LotNumber column to six stock tables. Down removes them in exact reverse order.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class lotNumber : DbMigration
    {
        public override void Up()
        {
            // Non-nullable with default false, so every existing item starts with lot tracking
            // turned off.
            AddColumn("Stock.Item", "HasLotNumbersTracking", c => c.Boolean(nullable: false, defaultValue: false));
            // Each LotNumber column is a nullable string capped at 50 characters, so existing
            // assignments, instances, picks and returns carry no lot until one is written.
            AddColumn("Stock.ItemLocationAssignment", "LotNumber", c => c.String(maxLength: 50));
            AddColumn("Stock.SerializedItemInstance", "LotNumber", c => c.String(maxLength: 50));
            AddColumn("Stock.DailyUseItemLocationAssignment", "LotNumber", c => c.String(maxLength: 50));
            AddColumn("Stock.DailyUseSerializedItemInstance", "LotNumber", c => c.String(maxLength: 50));
            AddColumn("Stock.Pick", "LotNumber", c => c.String(maxLength: 50));
            AddColumn("Stock.Return", "LotNumber", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            // Dropping these columns discards every stored lot number, and the flag goes last,
            // mirroring Up.
            DropColumn("Stock.Return", "LotNumber");
            DropColumn("Stock.Pick", "LotNumber");
            DropColumn("Stock.DailyUseSerializedItemInstance", "LotNumber");
            DropColumn("Stock.DailyUseItemLocationAssignment", "LotNumber");
            DropColumn("Stock.SerializedItemInstance", "LotNumber");
            DropColumn("Stock.ItemLocationAssignment", "LotNumber");
            DropColumn("Stock.Item", "HasLotNumbersTracking");
        }
    }
}
