/*
 * Adds five nullable address columns to Stock.Stock, and removes them on rollback in reverse order
 * of creation.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class StockAddressAdded : DbMigration
    {
        /// <summary>
        /// The columns are nullable, so existing stock rows need no default.
        /// </summary>
        public override void Up()
        {
            AddColumn("Stock.Stock", "CountryCode", c => c.String(maxLength: 2));
            AddColumn("Stock.Stock", "Street", c => c.String(maxLength: 100));
            AddColumn("Stock.Stock", "StreetNumber", c => c.String(maxLength: 50));
            AddColumn("Stock.Stock", "PostalCode", c => c.String(maxLength: 50));
            AddColumn("Stock.Stock", "City", c => c.String(maxLength: 100));
        }
        
        public override void Down()
        {
            // Any address data stored in these columns is lost when they are dropped.
            DropColumn("Stock.Stock", "City");
            DropColumn("Stock.Stock", "PostalCode");
            DropColumn("Stock.Stock", "StreetNumber");
            DropColumn("Stock.Stock", "Street");
            DropColumn("Stock.Stock", "CountryCode");
        }
    }
}
