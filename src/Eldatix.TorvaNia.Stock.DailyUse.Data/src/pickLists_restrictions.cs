namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class pickLists_restrictions : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(pickLists_restrictions));
        
        public override void Up()
        {
            AlterColumn("Stock.PickListCARelation", "CALevelId", c => c.String(nullable: false, maxLength: 50));
            AlterColumn("Stock.PickListCARelation", "Value", c => c.String(maxLength: 100));
            AlterColumn("Stock.PickListCARelation", "PickListId", c => c.String(nullable: false, maxLength: 50));
            AlterColumn("Stock.PickListItemRelation", "ItemId", c => c.String(nullable: false, maxLength: 50));
            AlterColumn("Stock.PickListItemRelation", "PickListId", c => c.String(nullable: false, maxLength: 50));
            AlterColumn("Stock.PickListUserGroupRelation", "PickListId", c => c.String(nullable: false, maxLength: 50));
            AlterColumn("Stock.PickListUserRelation", "PickListId", c => c.String(nullable: false, maxLength: 50));
        }
        
        public override void Down()
        {
            AlterColumn("Stock.PickListUserRelation", "PickListId", c => c.String(maxLength: 50));
            AlterColumn("Stock.PickListUserGroupRelation", "PickListId", c => c.String(maxLength: 50));
            AlterColumn("Stock.PickListItemRelation", "PickListId", c => c.String(maxLength: 50));
            AlterColumn("Stock.PickListItemRelation", "ItemId", c => c.String(maxLength: 50));
            AlterColumn("Stock.PickListCARelation", "PickListId", c => c.String(maxLength: 50));
            AlterColumn("Stock.PickListCARelation", "Value", c => c.String());
            AlterColumn("Stock.PickListCARelation", "CALevelId", c => c.String(maxLength: 50));
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201909031035332_pickLists_restrictions"; }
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
