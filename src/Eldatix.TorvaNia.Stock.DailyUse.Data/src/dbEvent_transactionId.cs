/*
 * Adds a TransactionId of up to 64 characters and a non-null IsDeleted flag to Stock.Event, and
 * existing rows get IsDeleted false.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class dbEvent_transactionId : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.Event", "TransactionId", c => c.String(maxLength: 64));
            AddColumn("Stock.Event", "IsDeleted", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            // Columns are dropped in reverse of the order Up added them.
            DropColumn("Stock.Event", "IsDeleted");
            DropColumn("Stock.Event", "TransactionId");
        }
    }
}
