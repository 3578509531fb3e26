/*
 * Adds nullable AutoScrapDate and LastPick timestamp columns to the serialized item instance table
 * and to its daily-use counterpart, and drops the same four columns on rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    
    public partial class AutoScrapAndLastPickAddedToSerializedInstance : DbMigration
    {
        public override void Up()
        {
            // No nullable flag is passed, so the columns allow null and existing rows start empty;
            // precision 7 keeps seven digits of fractional seconds.
            AddColumn("Stock.SerializedItemInstance", "AutoScrapDate", c => c.DateTimeOffset(precision: 7));
            AddColumn("Stock.SerializedItemInstance", "LastPick", c => c.DateTimeOffset(precision: 7));
            AddColumn("Stock.DailyUseSerializedItemInstance", "AutoScrapDate", c => c.DateTimeOffset(precision: 7));
            AddColumn("Stock.DailyUseSerializedItemInstance", "LastPick", c => c.DateTimeOffset(precision: 7));
        }
        
        public override void Down()
        {
            DropColumn("Stock.DailyUseSerializedItemInstance", "LastPick");
            DropColumn("Stock.DailyUseSerializedItemInstance", "AutoScrapDate");
            DropColumn("Stock.SerializedItemInstance", "LastPick");
            DropColumn("Stock.SerializedItemInstance", "AutoScrapDate");
        }
    }
}
