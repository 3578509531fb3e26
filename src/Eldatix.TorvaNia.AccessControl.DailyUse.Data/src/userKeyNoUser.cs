namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class userKeyNoUser : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(userKeyNoUser));
        
        string IMigrationMetadata.Id
        {
            get { return "201710091118056_userKeyNoUser"; }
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
            DropForeignKey("AccessControl.UserKeyView", "InternalUserId", "AccessControl.UserView");
            DropIndex("AccessControl.UserKeyView", new[] { "InternalUserId" });
            DropColumn("AccessControl.UserKeyView", "InternalUserId");
        }
        
        public override void Down()
        {
            AddColumn("AccessControl.UserKeyView", "InternalUserId", c => c.Int(nullable: false));
            CreateIndex("AccessControl.UserKeyView", "InternalUserId");
            AddForeignKey("AccessControl.UserKeyView", "InternalUserId", "AccessControl.UserView", "InternalId");
        }
    }
}
