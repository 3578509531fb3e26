/*
 * Entity Framework migration dropping Stock.Item's Description column.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class DescriptionRemovedFromItem : DbMigration
    {
        public override void Up()
        {
            DropColumn("Stock.Item", "Description");
        }

        public override void Down()
        {
            // Down recreates it as a nullable string of up to 400 characters; dropped values are
            // not restored, so rows get null.
            AddColumn("Stock.Item", "Description", c => c.String(maxLength: 400));
        }
    }
}
