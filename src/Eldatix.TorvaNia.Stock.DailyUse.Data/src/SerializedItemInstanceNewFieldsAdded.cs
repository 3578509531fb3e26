/*
 * Adds the same four non-nullable columns to both Stock.SerializedItemInstance and
 * Stock.DailyUseSerializedItemInstance, so the two tables stay in step: a first-use timestamp with
 * offset, a use count, PickedSeconds as a 64-bit integer, and a lock flag. Down drops all eight
 * columns in the exact reverse of the order Up adds them.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class SerializedItemInstanceNewFieldsAdded : DbMigration
    {
        public override void Up()
        {
            // Precision 7 keeps seven fractional-second digits, the full 100-nanosecond resolution
            // of DateTimeOffset.
            AddColumn("Stock.SerializedItemInstance", "TimeFirstUse", c => c.DateTimeOffset(nullable: false, precision: 7));
            AddColumn("Stock.SerializedItemInstance", "NumberOfTimesUsed", c => c.Int(nullable: false));
            AddColumn("Stock.SerializedItemInstance", "PickedSeconds", c => c.Long(nullable: false));
            AddColumn("Stock.SerializedItemInstance", "IsLocked", c => c.Boolean(nullable: false));
            // These four columns mirror the ones just added to the other table with identical
            // types, so a change to one must be repeated for both tables here and in Down.
            AddColumn("Stock.DailyUseSerializedItemInstance", "TimeFirstUse", c => c.DateTimeOffset(nullable: false, precision: 7));
            AddColumn("Stock.DailyUseSerializedItemInstance", "NumberOfTimesUsed", c => c.Int(nullable: false));
            AddColumn("Stock.DailyUseSerializedItemInstance", "PickedSeconds", c => c.Long(nullable: false));
            AddColumn("Stock.DailyUseSerializedItemInstance", "IsLocked", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.DailyUseSerializedItemInstance", "IsLocked");
            DropColumn("Stock.DailyUseSerializedItemInstance", "PickedSeconds");
            DropColumn("Stock.DailyUseSerializedItemInstance", "NumberOfTimesUsed");
            DropColumn("Stock.DailyUseSerializedItemInstance", "TimeFirstUse");
            DropColumn("Stock.SerializedItemInstance", "IsLocked");
            DropColumn("Stock.SerializedItemInstance", "PickedSeconds");
            DropColumn("Stock.SerializedItemInstance", "NumberOfTimesUsed");
            DropColumn("Stock.SerializedItemInstance", "TimeFirstUse");
        }
    }
}
