namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    
    public partial class privileges_removeFromSettings
    {
        public override void Up()
        {
            DropColumn("Settings.AdminPortalPrivileges", "CanAccessAccessControl");
            DropColumn("Settings.AdminPortalPrivileges", "CanAccessStockAdministration");
            DropColumn("Settings.AdminPortalPrivileges", "CanAccessStockDailyUse");
            DropColumn("Settings.AdminPortalPrivileges", "CanAccessPurchase");
        }
        
        public override void Down()
        {
            AddColumn("Settings.AdminPortalPrivileges", "CanAccessPurchase", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Settings.AdminPortalPrivileges", "CanAccessStockDailyUse", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Settings.AdminPortalPrivileges", "CanAccessStockAdministration", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("Settings.AdminPortalPrivileges", "CanAccessAccessControl", c => c.Boolean(nullable: false, defaultValue: false));
        }
    }
}
