namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class RelationsRemovedFromThePickListRelationEntities : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(RelationsRemovedFromThePickListRelationEntities));
        
        string IMigrationMetadata.Id
        {
            get { return "201909261344295_RelationsRemovedFromThePickListRelationEntities"; }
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
            DropForeignKey("Stock.PickListCARelation", "CADefinitionInternalId", "Stock.CostAllocationDefinition");
            DropForeignKey("Stock.PickListCARelation", "CALevelInternalId", "Stock.CostAllocationLevel");
            DropForeignKey("Stock.PickListItemRelation", "ItemInternalId", "Stock.Item");
            DropIndex("Stock.PickListCARelation", new[] { "CALevelInternalId" });
            DropIndex("Stock.PickListCARelation", new[] { "CADefinitionInternalId" });
            DropIndex("Stock.PickListItemRelation", new[] { "ItemInternalId" });
            DropColumn("Stock.PickListCARelation", "CALevelInternalId");
            DropColumn("Stock.PickListCARelation", "CADefinitionInternalId");
            DropColumn("Stock.PickListItemRelation", "ItemInternalId");
        }
        
        public override void Down()
        {
            AddColumn("Stock.PickListItemRelation", "ItemInternalId", c => c.Int(nullable: false));
            AddColumn("Stock.PickListCARelation", "CADefinitionInternalId", c => c.Int());
            AddColumn("Stock.PickListCARelation", "CALevelInternalId", c => c.Int(nullable: false));
            CreateIndex("Stock.PickListItemRelation", "ItemInternalId");
            CreateIndex("Stock.PickListCARelation", "CADefinitionInternalId");
            CreateIndex("Stock.PickListCARelation", "CALevelInternalId");
            AddForeignKey("Stock.PickListItemRelation", "ItemInternalId", "Stock.Item", "InternalId", cascadeDelete: true);
            AddForeignKey("Stock.PickListCARelation", "CALevelInternalId", "Stock.CostAllocationLevel", "InternalId", cascadeDelete: true);
            AddForeignKey("Stock.PickListCARelation", "CADefinitionInternalId", "Stock.CostAllocationDefinition", "InternalId");
        }
    }
}
