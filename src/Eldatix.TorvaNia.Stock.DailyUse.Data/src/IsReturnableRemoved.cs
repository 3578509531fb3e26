namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class IsReturnableRemoved : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(IsReturnableRemoved));
        
        public override void Up()
        {
            DropColumn("Stock.Item", "IsReturnable");
        }
        
        public override void Down()
        {
            AddColumn("Stock.Item", "IsReturnable", c => c.Boolean(nullable: false));
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201711161104066_IsReturnableRemoved"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
