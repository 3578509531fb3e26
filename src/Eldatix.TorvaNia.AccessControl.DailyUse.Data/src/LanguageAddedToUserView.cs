namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class LanguageAddedToUserView : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(LanguageAddedToUserView));
        
        string IMigrationMetadata.Id
        {
            get { return "201709200643137_LanguageAddedToUserView"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            AddColumn("AccessControl.UserView", "Language", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.UserView", "Language");
        }
    }
}
