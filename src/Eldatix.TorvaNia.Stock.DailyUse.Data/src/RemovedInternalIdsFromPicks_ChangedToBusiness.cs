namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class RemovedInternalIdsFromPicks_ChangedToBusiness : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(RemovedInternalIdsFromPicks_ChangedToBusiness));
        
        string IMigrationMetadata.Id
        {
            get { return "201909260808528_RemovedInternalIdsFromPicks_ChangedToBusiness"; }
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
            DropForeignKey("Stock.PickCostAllocation", "PickInternalId", "Stock.Pick");
            DropIndex("Stock.PickCostAllocation", new[] { "PickInternalId" });
            DropPrimaryKey("Stock.Pick");
            DropPrimaryKey("Stock.PickCostAllocation");
            AlterColumn("Stock.PickCostAllocation", "PickId", c => c.String(nullable: false, maxLength: 50));
            AddPrimaryKey("Stock.Pick", "Id");
            AddPrimaryKey("Stock.PickCostAllocation", "Id");
            CreateIndex("Stock.PickCostAllocation", "PickId");
            AddForeignKey("Stock.PickCostAllocation", "PickId", "Stock.Pick", "Id", cascadeDelete: true);
            DropColumn("Stock.Pick", "InternalId");
            DropColumn("Stock.PickCostAllocation", "InternalId");
            DropColumn("Stock.PickCostAllocation", "PickInternalId");
        }
        
        public override void Down()
        {
            AddColumn("Stock.PickCostAllocation", "PickInternalId", c => c.Int(nullable: false));
            AddColumn("Stock.PickCostAllocation", "InternalId", c => c.Int(nullable: false, identity: true));
            AddColumn("Stock.Pick", "InternalId", c => c.Int(nullable: false, identity: true));
            DropForeignKey("Stock.PickCostAllocation", "PickId", "Stock.Pick");
            DropIndex("Stock.PickCostAllocation", new[] { "PickId" });
            DropPrimaryKey("Stock.PickCostAllocation");
            DropPrimaryKey("Stock.Pick");
            AlterColumn("Stock.PickCostAllocation", "PickId", c => c.Int(nullable: false));
            AddPrimaryKey("Stock.PickCostAllocation", "InternalId");
            AddPrimaryKey("Stock.Pick", "InternalId");
            CreateIndex("Stock.PickCostAllocation", "PickInternalId");
            AddForeignKey("Stock.PickCostAllocation", "PickInternalId", "Stock.Pick", "InternalId", cascadeDelete: true);
        }
    }
}
