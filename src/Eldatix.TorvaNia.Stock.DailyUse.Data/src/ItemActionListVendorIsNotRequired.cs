namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;    
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class ItemActionListVendorIsNotRequired : DbMigration, IMigrationMetadata
    {
        private readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(ItemActionListVendorIsNotRequired));
        
        string IMigrationMetadata.Id
        {
            get { return "201612151441165_ItemActionListVendorIsNotRequired"; }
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
            AlterColumn("Stock.ItemActionList", "VendorName", c => c.String(maxLength: 100));
            AlterColumn("Stock.ItemActionList", "VendorId", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            AlterColumn("Stock.ItemActionList", "VendorId", c => c.String(nullable: false, maxLength: 50));
            AlterColumn("Stock.ItemActionList", "VendorName", c => c.String(nullable: false, maxLength: 100));
        }
    }
}
