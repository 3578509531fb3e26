/*
 * Adds a non-nullable PendingSynchronization flag to Stock.ItemActionQuantity and drops it again
 * on rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ItemActionQuantity_PendingSynchronization : DbMigration
    {
        public override void Up()
        {
            // The column is non-nullable with no explicit default, so existing rows rely on the
            // default that the migration SQL generator supplies.
            AddColumn("Stock.ItemActionQuantity", "PendingSynchronization", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ItemActionQuantity", "PendingSynchronization");
        }
    }
}
