namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    
    public partial class settingsAPPrivileges_canAccessIntegrations
    {
        public override void Up()
        {
            AddColumn("Settings.AdminPortalPrivileges", "CanAccessIntegrations", c => c.Boolean(nullable: false, defaultValueSql: "0"));
        }
        
        public override void Down()
        {
            DropColumn("Settings.AdminPortalPrivileges", "CanAccessIntegrations");
        }
    }
}
