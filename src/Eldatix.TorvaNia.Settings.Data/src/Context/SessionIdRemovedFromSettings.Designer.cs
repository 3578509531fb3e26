namespace Eldatix.TorvaNia.Settings.Data.Context
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    
    public partial class SessionIdRemovedFromSettings
    {
        public override void Up()
        {
            Sql("delete from settings.settingvalue where id = 'SessionId'");
        }
        
        public override void Down()
        {
        }
    }
}
