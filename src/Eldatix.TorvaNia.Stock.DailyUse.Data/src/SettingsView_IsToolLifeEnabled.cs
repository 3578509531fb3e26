/*
 * Adds a required IsToolLifeEnabled boolean column to Stock.SettingsView and drops it again on
 * rollback.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class SettingsView_IsToolLifeEnabled : DbMigration
    {
        public override void Up()
        {
            // Unlike the other boolean additions here, no explicit default value is given.
            AddColumn("Stock.SettingsView", "IsToolLifeEnabled", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("Stock.SettingsView", "IsToolLifeEnabled");
        }
    }
}
