namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class ItemActionListIsCancelledRemoved : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ItemActionListIsCancelledRemoved));
        
        string IMigrationMetadata.Id
        {
            get { return "201701200945053_ItemActionListIsCancelledRemoved"; }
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
            DropColumn("Stock.ItemActionList", "IsCancelled");
        }
        
        public override void Down()
        {
            AddColumn("Stock.ItemActionList", "IsCancelled", c => c.Boolean(nullable: false, defaultValue: false));
        }
    }
}
