namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class PicksToAdminPortal : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PicksToAdminPortal));
        
        public override void Up()
        {
            AddColumn("Stock.Pick", "PickListId", c => c.String());
            AddColumn("Stock.Pick", "PickListInternalId", c => c.Int());
            CreateIndex("Stock.Pick", "PickListInternalId");
            AddForeignKey("Stock.Pick", "PickListInternalId", "Stock.PickList", "InternalId");
        }
        
        public override void Down()
        {
            DropForeignKey("Stock.Pick", "PickListInternalId", "Stock.PickList");
            DropIndex("Stock.Pick", new[] { "PickListInternalId" });
            DropColumn("Stock.Pick", "PickListInternalId");
            DropColumn("Stock.Pick", "PickListId");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201909021010562_PicksToAdminPortal"; }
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
