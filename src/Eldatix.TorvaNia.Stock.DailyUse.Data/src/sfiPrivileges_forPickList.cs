namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class sfiPrivileges_forPickList : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(sfiPrivileges_forPickList));
        
        public override void Up()
        {
            AddColumn("Stock.ShopFloorPrivileges", "CanPickItems", c => c.Boolean(nullable: false, defaultValue: true));
            AddColumn("Stock.ShopFloorPrivileges", "CanPickFromPredefinedPickLists", c => c.Boolean(nullable: false, defaultValue: true));
        }
        
        public override void Down()
        {
            DropColumn("Stock.ShopFloorPrivileges", "CanPickFromPredefinedPickLists");
            DropColumn("Stock.ShopFloorPrivileges", "CanPickItems");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201909061432386_sfiPrivileges_forPickList"; }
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
