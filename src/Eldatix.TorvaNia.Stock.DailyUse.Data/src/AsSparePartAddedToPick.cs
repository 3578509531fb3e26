/*
 * Entity Framework migration adding a required AsSparePart flag to Stock.Pick; Down drops it
 * again.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AsSparePartAddedToPick : DbMigration
    {
        public override void Up()
        {
            // The false default fills the column on existing rows.
            AddColumn("Stock.Pick", "AsSparePart", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.Pick", "AsSparePart");
        }
    }
}
