/*
 * Empties the CustomerSettingsView table and then recreates InternalId as a non-identity int
 * primary key. It does this by dropping the key and the column and adding both again, and Down
 * makes no changes.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    
    public partial class CustomerSettingsViewFixedIdentity : DbMigration
    {
        public override void Up()
        {
            // Rows are removed first because the re-added non-null InternalId column would have no
            // value for existing rows.
            Sql("delete from [Stock].[CustomerSettingsView]");
            DropPrimaryKey("Stock.CustomerSettingsView");
            DropColumn("Stock.CustomerSettingsView", "InternalId");
            AddColumn("Stock.CustomerSettingsView", "InternalId", x => x.Int(nullable: false, identity: false));
            AddPrimaryKey("Stock.CustomerSettingsView", "InternalId");
        }
        
        public override void Down()
        {
        }
    }
}
