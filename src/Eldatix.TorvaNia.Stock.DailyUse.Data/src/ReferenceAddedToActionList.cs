namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class ReferenceAddedToActionList : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ReferenceAddedToActionList));
        
        string IMigrationMetadata.Id
        {
            get { return "201612191608030_ReferenceAddedToActionList"; }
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
            AddColumn("Stock.ItemActionList", "Reference", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ItemActionList", "Reference");
        }
    }
}
