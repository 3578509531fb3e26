namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class MatchingItemsAreStoredInTheDatabase : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(MatchingItemsAreStoredInTheDatabase));
        
        public override void Up()
        {
            CreateTable(
                "Stock.DailyUseMatchingItemRelation",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 50),
                        SourceItemId = c.Boolean(nullable: false),
                        RelatedId = c.Binary(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("Stock.DailyUseMatchingItemRelation");
        }

        string IMigrationMetadata.Id
        {
            get { return "201803261235006_MatchingItemsAreStoredInTheDatabase"; }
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
