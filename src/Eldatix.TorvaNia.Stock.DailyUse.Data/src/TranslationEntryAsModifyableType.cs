/*
 * Adds a required integer Version column and a required LastModified timestamp with offset to
 * Stock.TranslationEntry. Down drops both in reverse order.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class TranslationEntryAsModifyableType : DbMigration
    {
        public override void Up()
        {
            AddColumn("Stock.TranslationEntry", "Version", c => c.Int(nullable: false));
            // Precision 7 keeps seven fractional-second digits along with the UTC offset.
            AddColumn("Stock.TranslationEntry", "LastModified", c => c.DateTimeOffset(nullable: false, precision: 7));
        }
        
        public override void Down()
        {
            DropColumn("Stock.TranslationEntry", "LastModified");
            DropColumn("Stock.TranslationEntry", "Version");
        }
    }
}
