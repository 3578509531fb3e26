namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Linq;
    using Eldatix.TorvaNia.Configuration;

    public partial class BrandIdAddedToTheCustomer : DbMigration
    {
        public override void Up()
        {
            // Rows start at 0 and keep it whenever Brands is null, empty or has more than one
            // entry.
            AddColumn("AccessControl.CustomerSettingsView", "BrandId", c => c.Int(nullable: false, defaultValue: 0));

            // Convert data if there is one single brand
            // If there are multiple brands the customer should manually set value so do not bother
            if (SecuritySettings.Instance.Brands?.Count == 1)
            {
                // This has no where clause, so it updates every row.
                Sql(string.Format("update [AccessControl].[CustomerSettingsView] set [BrandId] = {0}", SecuritySettings.Instance.Brands.Single()));
            }
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.CustomerSettingsView", "BrandId");
        }
    }
}
